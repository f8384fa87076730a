/*
 * TEF providers; the Cielo and PayGo data classes return their matching members.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFTypeEnum
    {
        Unconfigured,
        Sitef,
        PayGo,
        Cielo
    }
}
