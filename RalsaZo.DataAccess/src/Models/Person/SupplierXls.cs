/*
 * Represents one imported supplier row and compares it with another instance field by field.
 * AreEqual checks 24 properties through CheckField, which turns each value into trimmed text
 * before comparing, and reports every mismatch as a labelled entry. The row keeps text forms
 * (IsCarrierImp, RuralProducerImp, IcmsContributorType) beside typed forms (IsCarrier,
 * RuralProducer, IcmsContributorTypeID), and only the typed ones are compared. RowNumber,
 * RecordOperation, RecordDifferentFields and Erros are not set in this class.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Person
{
    public class SupplierXls
    {
        public string Address { get; set; }
        public int? AddressID { get; set; }
        public string City { get; set; }
        public string Cnpj { get; set; }
        public string Complement { get; set; }
        public string Cpf { get; set; }
        public string District { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentState { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public int? IbgeCityCode { get; set; }
        public int? IbgeStateCode { get; set; }
        public int? IcmsContributorTypeID { get; set; }
        public string Ie { get; set; }
        public string IsCarrierImp { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string OfficialName { get; set; }
        public string PersonGender { get; set; }
        public string Phone { get; set; }
        public string RuralProducerImp { get; set; }
        public string Site { get; set; }
        public string State { get; set; }
        public int? SupplierAddressID { get; set; }
        public int? SupplierID { get; set; }
        public string Zipcode { get; set; }
        public int RowNumber { get; set; }
        public RecordOperations RecordOperation { get; set; }
        public List<string> RecordDifferentFields { get; set; }
        public string Erros { get; set; }
        public int? PersonEntityTypeID { get; set; }
        public string IcmsContributorType { get; set; }
        public bool IsCarrier { get; set; }
        public bool RuralProducer { get; set; }

        /// <summary>
        /// Returns true only when no compared property differs. differentFields is always a fresh
        /// list, empty on a match. The two bools are boxed and become "True" or "False", which are
        /// never blank, so any difference in IsCarrier or RuralProducer is always reported, for
        /// example "IsCarrier (False -&gt; True)". SupplierID, SupplierAddressID, AddressID and the
        /// Ibge codes are left out. A null compare throws NullReferenceException.
        /// </summary>
        public bool AreEqual(SupplierXls compare, out List<string> differentFields)
        {
            differentFields = new List<string>();
            CheckField(OfficialName, compare.OfficialName, "OfficialName", ref differentFields);
            CheckField(Name, compare.Name, "Name", ref differentFields);
            CheckField(PersonGender, compare.PersonGender, "PersonGender", ref differentFields);
            CheckField(Cpf, compare.Cpf, "Cpf", ref differentFields);
            CheckField(DocumentNumber, compare.DocumentNumber, "DocumentNumber", ref differentFields);
            CheckField(DocumentIssuer, compare.DocumentIssuer, "DocumentIssuer", ref differentFields);
            CheckField(DocumentState, compare.DocumentState, "DocumentState", ref differentFields);
            CheckField(IcmsContributorTypeID, compare.IcmsContributorTypeID, "IcmsContributorTypeID", ref differentFields);
            CheckField(Cnpj, compare.Cnpj, "Cnpj", ref differentFields);
            CheckField(Ie, compare.Ie, "Ie", ref differentFields);
            CheckField(Phone, compare.Phone, "Phone", ref differentFields);
            CheckField(Mobile, compare.Mobile, "Mobile", ref differentFields);
            CheckField(Fax, compare.Fax, "Fax", ref differentFields);
            CheckField(Email, compare.Email, "Email", ref differentFields);
            CheckField(Site, compare.Site, "Site", ref differentFields);
            CheckField(Address, compare.Address, "Address", ref differentFields);
            CheckField(Number, compare.Number, "Number", ref differentFields);
            CheckField(Complement, compare.Complement, "Complement", ref differentFields);
            CheckField(District, compare.District, "District", ref differentFields);
            CheckField(City, compare.City, "City", ref differentFields);
            CheckField(State, compare.State, "State", ref differentFields);
            CheckField(Zipcode, compare.Zipcode, "Zipcode", ref differentFields);
            CheckField(IsCarrier, compare.IsCarrier, "IsCarrier", ref differentFields);
            CheckField(RuralProducer, compare.RuralProducer, "RuralProducer", ref differentFields);
            return differentFields.Count == 0;
        }

        /// <summary>
        /// Uses the same rule as the client row. Blank on both sides is no change, and blank on one
        /// side is a change. Otherwise the trimmed values are compared ignoring case in the current
        /// culture, so the outcome depends on the thread's culture. For example,
        /// IcmsContributorTypeID 2 against 2 gives "2" and "2" and adds nothing, while 2 against
        /// null adds "IcmsContributorTypeID (2 -&gt; )".
        /// </summary>
        private static void CheckField(object originalValue, object newValue, string fieldName, ref List<string> changes)
        {
            var original = originalValue?.ToString();
            var current = newValue?.ToString();
            if (string.IsNullOrWhiteSpace(original) && string.IsNullOrWhiteSpace(current))
                return;
            if (string.IsNullOrWhiteSpace(original) || string.IsNullOrWhiteSpace(current) || !original.Trim().Equals(current.Trim(), StringComparison.CurrentCultureIgnoreCase))
                changes.Add($"{fieldName} ({original} -> {current})");
        }
    }
}
