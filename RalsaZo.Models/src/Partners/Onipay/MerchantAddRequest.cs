using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Request for merchant add
    /// </summary>
    public class MerchantAddRequest
    {
        /// <summary>
        /// Merchant information
        /// </summary>
        public MerchantInfo merchantInfo { get; set; }

        /// <summary>
        /// Product template UUID
        /// </summary>
        public List<string> productAcquireTemplateUUID { get; set; }

        /// <summary>
        /// Card template UUID
        /// </summary>
        public List<string> cardTemplateUUID { get; set; }

        /// <summary>
        /// Operation ID
        /// </summary>
        public string operationUUID { get; set; }

        /// <summary>
        /// Portal info
        /// </summary>
        public MerchantPortalInfo merchantPortalInfo { get; set; }

    }
}
