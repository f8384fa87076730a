/*
 * Flat record of a company looked up by CNPJ: registration details, names, legal nature, split
 * address fields, situation, contacts, a raw Json string and the company's CNAE entries.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.General
{
    public class CnpjData
    {
        public string Cnpj { get; set; }
        public string PdfUrl { get; set; }
        public string RegistrationNumber { get; set; }
        public bool IsMainCompany { get; set; }
        /// <summary>
        /// Nullable, as is CompanySituationDate, so readers must handle a missing date.
        /// </summary>
        public DateTime? SinceDate { get; set; }
        public string Name { get; set; }
        public string AlternativeName { get; set; }
        public string LegalNature { get; set; }
        public string AddressStreet { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressQuarter { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressZipCode { get; set; }
        public string CompanySituation { get; set; }
        public DateTime? CompanySituationDate { get; set; }
        public string CompanySituationReason { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Json { get; set; }
        /// <summary>
        /// Holds CnpjDataCNAE items, each with its own Cnpj and an IsMain flag; nothing here
        /// initialises the list, so it can be null.
        /// </summary>
        public List<CnpjDataCNAE> CnaeList { get; set; }
        public string CpfFromCnpj { get; set; }
    }
}
