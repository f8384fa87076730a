namespace RalsaZo.Models.CyraRel
{
    /// <summary>
    /// Configuração do CyraRel devolvida pelo ERP (/CyraRel/GetServerConfig)
    /// </summary>
    public class ServerConfig
    {
    }
}
