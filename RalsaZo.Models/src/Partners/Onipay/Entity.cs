using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Business data
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// UUID
        /// </summary>
        public string idUUID { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Salutation
        /// </summary>
        public string namePrefix { get; set; }

        /// <summary>
        /// Mobile phone number
        /// </summary>
        public string phoneCelular { get; set; }

        /// <summary>
        /// Home phone number
        /// </summary>
        public string phoneHome { get; set; }

        /// <summary>
        /// Other phone number
        /// </summary>
        public string phoneOther { get; set; }

        /// <summary>
        /// Work phone number
        /// </summary>
        public string phoneJob { get; set; }

        /// <summary>
        /// Extension
        /// </summary>
        public string phoneExtension { get; set; }

        /// <summary>
        /// Fax number
        /// </summary>
        public string fax { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// ERP code
        /// </summary>
        public string erpUniqueId { get; set; }

        /// <summary>
        /// Merchant vat
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationNumber { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationIssuer { get; set; }

        /// <summary>
        /// RG Type
        /// </summary>
        public int? identificationTypeId { get; set; }

        /// <summary>
        /// Job title
        /// </summary>
        public string jobDescription { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Male</para>
        /// <para>2: Female</para>
        /// <para>0: Other</para>
        /// </summary>
        public int? genderId { get; set; }

        /// <summary>
        /// <para>NULL: Not informed</para>
        /// <para>1: Individual</para>
        /// <para>2: Business</para>
        /// </summary>
        public int entityTypeId { get; set; }

        /// <summary>
        /// Merchant comment
        /// </summary>
        public string obs { get; set; }

        /// <summary>
        /// Enterprise foundation date
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Preferred channel
        /// </summary>
        public int? preferenceComunicationChannel { get; set; }

        /// <summary>
        /// <para>1: Single</para>
        /// <para>2: Married</para>
        /// <para>3: Widower</para>
        /// <para>4: Divorced</para>
        /// <para>5: Other</para>
        /// </summary>
        public int? maritalId { get; set; }
    }
}
