/*
 * Fiscal context; Homologation is 0 here but 2 in FiscalEnvironmentEnum, while Production is 1 in
 * both.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum ServiceContextEnum
    {
        Homologation = 0,
        Production = 1
    }
}
