/*
 * Linker billet statuses with a text-to-enum parser.
 */
namespace RalsaZo.Models.Partners.Linker.Enums
{
    public enum BilletStatusEnum
    {
        /// <summary>
        /// REGISTERED comes first, so it is the default value.
        /// </summary>
        REGISTERED,
        PAID,
        EXPIRED,
        UNKNOWN
    }

    public static class BilletStatusEnumExtension
    {
        /// <summary>
        /// The receiver is ignored. Only exact upper-case names match, so "paid" or null gives
        /// UNKNOWN.
        /// </summary>
        public static BilletStatusEnum FromString(this BilletStatusEnum type, string str)
        {
            switch (str)
            {
                case "PAID": return BilletStatusEnum.PAID;
                case "EXPIRED": return BilletStatusEnum.EXPIRED;
                case "REGISTERED": return BilletStatusEnum.REGISTERED;
                default: return BilletStatusEnum.UNKNOWN;
            }
        }
    }
}
