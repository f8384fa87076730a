using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Partner
    /// </summary>
    public class Partner
    {
        /// <summary>
        /// Partner vat number
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// Type of RG
        /// </summary>
        public int identificationTypeId { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Inactive</para>
        /// <para>1: Active</para>
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Company name
        /// </summary>
        public string companyName { get; set; }

        /// <summary>
        /// Responsible person name
        /// </summary>
        public string nameResponsible { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Phone number
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationNumber { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationIssuer { get; set; }

        /// <summary>
        /// Issue date for RG
        /// </summary>
        public string identificationIssuingDate { get; set; }

        /// <summary>
        /// Date of birth
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Partnership share
        /// </summary>
        public int partnershipPercentage { get; set; }

        /// <summary>
        /// Politically
        /// </summary>
        public bool politicalExposure { get; set; }
    }

    /// <summary>
    /// Legal Representative
    /// </summary>
    public class Representative
    {
        /// <summary>
        /// Partner vat number
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// <para>0: Inactive</para>
        /// <para>1: Active</para>
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// <para>2: Legal Representative</para>
        /// <para>3: Authorized representative</para>
        /// </summary>
        public int roleType { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationNumber { get; set; }

        /// <summary>
        /// Issuing entity RG
        /// </summary>
        public string identificationIssuer { get; set; }

        /// <summary>
        /// Issue date for RG
        /// </summary>
        public string identificationIssuingDate { get; set; }

        /// <summary>
        /// Date of birth
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Job title
        /// </summary>
        public bool executive { get; set; }

        /// <summary>
        /// Politically exposed
        /// </summary>
        public bool politicalExposure { get; set; }
    }
}
