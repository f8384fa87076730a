/*
 * Import sources; the single member has value 1, which leaves 0 unnamed.
 */
namespace RalsaZo.Models.General.DataImport
{
    public enum DataImportSources
    {
        Altec = 1
    }
}
