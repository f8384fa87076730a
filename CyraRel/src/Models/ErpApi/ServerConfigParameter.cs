namespace RalsaZo.Models.CyraRel
{
    /// <summary>
    /// Parâmetro da consulta de configuração do CyraRel no ERP (/CyraRel/GetServerConfig)
    /// </summary>
    public class ServerConfigParameter
    {
    }
}
