using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public class AgreeMultipleTermsPostRequest
    {
        /// <summary>
        /// List of contracts Ids that the user aggrement
        /// </summary>
        public List<string> contractsId { get; set; } = new List<string>();

        /// <summary>
        /// Type of the device used by the user 
        /// </summary>
        public DeviceType deviceType { get; set; }

        /// <summary>
        /// Platform used by the user when he agreed to the term
        /// </summary>
        public Plataform plataform { get; set; }

        /// <summary>
        /// Device model used by the user when he agreed to the term, examples: Iphone 8, G6
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// User Id that agreed to the contract
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// User IP address used for audit 
        /// </summary>
        public string ip { get; set; }

        /// <summary>
        /// User device agent for audit 
        /// </summary>
        public string userAgent { get; set; }
    }
}
