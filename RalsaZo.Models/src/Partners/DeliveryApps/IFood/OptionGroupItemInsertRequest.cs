/*
 * Places an item in an option group by externalCode and sequence. merchantId is an int here.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class OptionGroupItemInsertRequest
    {
        public int merchantId { get; set; }
        public string externalCode { get; set; }
        public int sequence { get; set; }
    }
}
