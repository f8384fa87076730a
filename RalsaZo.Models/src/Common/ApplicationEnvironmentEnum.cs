/*
 * None is 0, so it is the value an unset field of this type holds.
 */
namespace RalsaZo.Models.Common
{
    public enum ApplicationEnvironmentEnum
    {
        None = 0,
        Development = 1,
        Homologation = 2,
        Production = 3,
        Test = 4,
        OmniProd = 5,
    }
}
