/*
 * Carries person and company data updates and person-info change requests for FitBank.
 * PersonDataUpdateRequest keeps individual fields (birth, parents, marital status) and company
 * fields (CompanyType, CompanyActivity, ConstitutionDate) in one shape, with IsCompany alongside
 * them. PersonDataPersonInfoChangeResponse returns a USNId string. PersonDataPersonInfoGetRequest
 * takes a USN string, and its response holds a PersoninfoSolicitation. All types are field-only
 * and share the base response fields.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PersonDataUpdateRequest : BaseApiRequest
    {
        /// <summary>
        /// IsCompany defaults to false. Both the individual and the company fields are always
        /// present, so the ones not assigned stay null, 0 or false.
        /// </summary>
        public bool IsCompany { get; set; }
        public string PersonName { get; set; }
        public string MonthlyIncome { get; set; }
        public string PhoneNumber { get; set; }
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string Nickname { get; set; }
        public bool PubliclyExposedPerson { get; set; }
        public string BirthDate { get; set; }
        public string MotherFullName { get; set; }
        public string FatherFullName { get; set; }
        public string Nationality { get; set; }
        public string BirthCity { get; set; }
        /// <summary>
        /// BirthState, Gender and MaritalStatus are ints with 0 as their unset value, unlike
        /// BirthDate and Nationality, which are strings.
        /// </summary>
        public int BirthState { get; set; }
        public int Gender { get; set; }
        public int MaritalStatus { get; set; }
        public string SpouseName { get; set; }
        public string Occupation { get; set; }
        public string IdentityDocument { get; set; }
        public CompanyTypeEnum CompanyType { get; set; }
        public string CompanyActivity { get; set; }
        public string ConstitutionDate { get; set; }
        public bool WasSigned { get; set; }
        public DateTime SignatureDate { get; set; }
        public List<Address> Addresses { get; set; }
        public List<Document> Documents { get; set; }
        public List<Person> Persons { get; set; }
    }

    public class PersonDataUpdateResponse : BaseApiResponse
    {

    }

    public class PersonDataPersonInfoChangeRequest : BaseApiRequest
    {
        public string HolderTaxNumber { get; set; }
        public string TaxNumber { get; set; }
        public List<PersonInfo> PersonInfos { get; set; }
    }

    public class PersonDataPersonInfoChangeResponse : BaseApiResponse
    {
        public string USNId { get; set; }
    }
    public class PersonDataPersonInfoGetRequest : BaseApiRequest
    {
        public string USN { get; set; }
    }

    public class PersonDataPersonInfoGetResponse : BaseApiResponse
    {
        public PersoninfoSolicitation PersonInfoSolicitation { get; set; }
    }
}
