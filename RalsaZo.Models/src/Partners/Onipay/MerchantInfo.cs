using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Merchant-related information
    /// </summary>
    public class MerchantInfo
    {
        /// <summary>
        /// Merchant entity
        /// </summary>
        public Entity entity { get; set; }

        /// <summary>
        /// Main address
        /// </summary>
        public Address mainAddress { get; set; }

        /// <summary>
        /// Billing address
        /// </summary>
        public Address billingAddress { get; set; }

        /// <summary>
        /// Bank account
        /// </summary>
        public List<BankAccount> bankAccounts { get; set; }

        /// <summary>
        /// Subscription status
        /// </summary>
        public string statualSubscription { get; set; }

        /// <summary>
        /// Place where merchant was created
        /// </summary>
        public string stateCityCreation { get; set; }

        /// <summary>
        /// Merchant representative
        /// </summary>
        public string nameRepresentant { get; set; }

        /// <summary>
        /// Merchant representative Vat Number
        /// </summary>
        public string vatRepresentant { get; set; }

        /// <summary>
        /// Merchant representative email
        /// </summary>
        public string emailRepresentant { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: No preference</para>
        /// <para>1: Breakdown of total shares</para>
        /// <para>2: Breakdown of total fees</para>
        /// </summary>
        public int? operatorPreferencial { get; set; }

        /// <summary>
        /// CNAE
        /// </summary>
        public int cnae { get; set; }
    }
}
