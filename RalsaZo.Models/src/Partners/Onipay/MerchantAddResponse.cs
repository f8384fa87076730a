using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response merchant add
    /// </summary>
    public class MerchantAddResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>70: Invalid mandatory parameters</para>
        /// <para>71: Merchant already registered</para>
        /// <para>72: Merchant product template out of the issuer product template</para>
        /// <para>73: Merchant template card out of the issuer template card</para> 
        /// <para>99: Erro interno</para>
        /// <para>149: Merchant not registered</para>
        /// <para>161: Invalid VAT Number</para>
        /// <para>181: Invalid bank information</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Merchant UUID
        /// </summary>
        public string merchantUUID { get; set; }

        /// <summary>
        /// Gateway
        /// </summary>
        public string gatewayUuid { get; set; }

        /// <summary>
        /// Created cards
        /// </summary>
        public List<Card> cards { get; set; }

        /// <summary>
        /// Already active PAs
        /// </summary>
        public List<ProductAcquire> productAcquires { get; set; }

        /// <summary>
        /// By-marketplace type
        /// </summary>
        public List<InfoMessage> infoMessage { get; set; }

       
    }
}
