/*
 * TEF providers; Unconfigured is 0, so an unset value reads as unconfigured.
 */
namespace RalsaZo.Models.Financial
{
    public enum TEFTypeEnum
    {
        Unconfigured = 0,
        Sitef = 1,
        Cielo = 2
    }
}
