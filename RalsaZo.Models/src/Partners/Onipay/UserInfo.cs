using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// User info
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// UUID
        /// </summary>
        public string userUUID { get; set; }

        /// <summary>
        /// Login
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// User name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Vat number
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Phone number
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// Identification number of the user issuer
        /// </summary>
        public string issuerUUID { get; set; }

        /// <summary>
        /// Merchants related to a user
        /// </summary>
        public List<Merchant> merchants { get; set; }

        /// <summary>
        /// Last access date
        /// </summary>
        public string lastLogin { get; set; }

        /// <summary>
        /// Terms and conditions accepted?
        /// </summary>
        public bool legalAcceptance { get; set; }

    }
}
