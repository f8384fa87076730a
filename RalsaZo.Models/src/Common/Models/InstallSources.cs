/*
 * Lists install sources with no set values, so Brabedor is 0 and Vivo is 7.
 */
namespace RalsaZo.Common.Models
{
    public enum InstallSources
    {
        Brabedor,
        Claro,
        Copiloto,
        GestaoMei,
        GestaoSampa,
        Terra,
        TerraBrasil,
        Vivo
    }
}
