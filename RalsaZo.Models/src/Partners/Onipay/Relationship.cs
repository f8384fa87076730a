using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Familiar
    /// </summary>
    public class FamiliarRelationship
    {
        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Spouse</para>
        /// <para>2: Child</para>
        /// <para>3: Father/Mother</para>
        /// <para>4: Grandparent</para>
        /// <para>5: Other</para>
        /// </summary>
        public int parentalRelationshipType { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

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
        /// Vat number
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
        /// ID Type
        /// </summary>
        public int identificationTypeId { get; set; }

        /// <summary>
        /// Employer name
        /// </summary>
        public string jobCompanyName { get; set; }

        /// <summary>
        /// Job title
        /// </summary>
        public string jobDescription { get; set; }

        /// <summary>
        /// Monthly income
        /// </summary>
        public int jobMonthlyWage { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Male</para>
        /// <para>2: Female</para>
        /// <para>0: Other</para>
        /// </summary>
        public int genderId { get; set; }

        /// <summary>
        /// Cardholder birthdate
        /// </summary>
        public string birthDate { get; set; }
    }

    /// <summary>
    /// Personal
    /// </summary>
    public class PersonalRelationship
    {
        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Spouse</para>
        /// <para>2: Child</para>
        /// <para>3: Father/Mother</para>
        /// <para>4: Grandparent</para>
        /// <para>5: Other</para>
        /// </summary>
        public int parentalRelationshipType { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string name { get; set; }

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
        /// Vat number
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
        /// Type of ID
        /// </summary>
        public int identificationTypeId { get; set; }

        /// <summary>
        /// Employer legal name
        /// </summary>
        public string jobCompanyName { get; set; }

        /// <summary>
        /// Job title
        /// </summary>
        public string jobDescription { get; set; }

        /// <summary>
        /// Monthly income
        /// </summary>
        public int jobMonthlyWage { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Male</para>
        /// <para>2: Female</para>
        /// <para>0: Other</para>
        /// </summary>
        public int genderId { get; set; }

        /// <summary>
        /// Birthday
        /// </summary>
        public string birthDate { get; set; }
    }
}
