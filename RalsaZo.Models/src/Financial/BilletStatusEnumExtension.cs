/*
 * Maps an exact, case-sensitive status string to a BilletStatusEnum value; the extended enum value
 * is ignored, so any instance can serve as the receiver.
 */
namespace RalsaZo.Models.Financial
{
    public static class BilletStatusEnumExtension
    {
        public static BilletStatusEnum FromString(this BilletStatusEnum type, string str)
        {
            switch (str)
            {
                case "PAID":
                    return BilletStatusEnum.PAID;
                case "EXPIRED":
                    return BilletStatusEnum.EXPIRED;
                case "REGISTERED":
                    return BilletStatusEnum.REGISTERED;
                // Null, empty, lowercase or any other unmatched text, such as "paid", ends up
                // here.
                default:
                    return BilletStatusEnum.UNKNOWN;
            }
        }
    }
}
