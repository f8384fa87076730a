/*
 * Holds portal settings: two flags, a server path, extra parameters as one string and a channel
 * number.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class MerchantPortalInfo
    {
        public bool tokenStepTwoCreationMode { get; set; }
        public bool sendCreationNotification { get; set; }
        public string serverPath { get; set; }
        public string extraParameters { get; set; }
        public int comunicationChannel { get; set; }
    }
}
