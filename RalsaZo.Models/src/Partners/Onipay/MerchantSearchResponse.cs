using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Merchant search response
    /// </summary>
    public class MerchantSearchResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>149: Merchant not registered</para>
        /// </summary>
        public string responseCode { get; set; } 

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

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
        /// Merchant bank accounts
        /// </summary>
        public List<BankAccount> bankAccounts { get; set; }

        /// <summary>
        /// Creation date
        /// </summary>
        public DateTime dateCreation { get; set; }

        /// <summary>
        /// Subscription status
        /// </summary>
        public string statualSubscription { get; set; }

        /// <summary>
        /// Merchant create place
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
        /// Merchant products with products
        /// </summary>
        public List<Product> products { get; set; }

        /// <summary>
        /// Taxas
        /// </summary>
        public List<MerchantTax> merchantTaxs { get; set; }

    }
}
