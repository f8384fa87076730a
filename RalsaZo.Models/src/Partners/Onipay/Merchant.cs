using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Merchant data
    /// </summary>
    public class Merchant
    {
        #region Entitdade

        /// <summary>
        /// UUID of the Entity. If already informed, the entity will not be saved in the database again.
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
        /// ERP's external field
        /// </summary>
        public string erpUniqueId { get; set; }

        /// <summary>
        /// Merchant vat
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// ID - Issuing entity
        /// </summary>
        public string identificationNumber { get; set; }

        /// <summary>
        /// ID - Issuing organization
        /// </summary>
        public string identificationIssuer { get; set; }

        /// <summary>
        /// ID type
        /// </summary>
        public int identificationTypeId { get; set; }

        /// <summary>
        /// Job title
        /// </summary>
        public string jobDescription { get; set; }

        /// <summary>
        /// <para>0: Not informed</para>
        /// <para>1: Male</para>
        /// <para>2: Female</para>
        /// <para>3: Other</para>
        /// </summary>
        public int genderId { get; set; }

        /// <summary>
        /// <para>0: Not informed</para>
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
        /// <para>0: Not informed</para>
        /// <para>1: Single</para>
        /// <para>2: Married</para>
        /// <para>3: Widower</para>
        /// <para>4: Divorced</para>
        /// <para>5: Other</para>
        /// </summary>
        public int maritalId { get; set; }

        /// <summary>
        /// <para>1: Enabled</para>
        /// <para>2: Blocked</para>
        /// <para>3: Canceled</para>
        /// </summary>
        public int statusId { get; set; }

        /// <summary>
        /// <para>1: Individual</para>
        /// <para>2: Business</para>
        /// </summary>
        public int preferenceComunicationChannel { get; set; }

        /// <summary>
        /// Aggregator data
        /// </summary>
        public string aggregatorInfo { get; set; }
        #endregion

        /// <summary>
        /// General category code
        /// </summary>
        public int categoryId { get; set; }
    }
}
