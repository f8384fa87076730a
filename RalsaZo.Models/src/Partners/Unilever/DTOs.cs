/*
 * Transaction and store data in two shapes. UnileverData is a flat row that repeats the company
 * and address fields on every line. UnileverCompany holds those fields once and lists
 * UnileverDataItem rows, and each row points back through Company. CompanyCode appears in all
 * three types.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Unilever
{
    public class UnileverCompany
    {
        public int CompanyCode { get; set; }
        public string Address { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressQuarter { get; set; }
        public string AddressCity { get; set; }
        public string State { get; set; }
        public string AddressZipCode { get; set; }
        public string AddressFull { get; set; }
        public string CompanyName { get; set; }
        public int CNAE { get; set; }
        public string StatusRalsazo { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned. Because items refer back through Company,
        /// a serializer that follows both links runs into a cycle.
        /// </summary>
        public List<UnileverDataItem> CompanyData { get; set; }
    }

    /// <summary>
    /// Its fields combine UnileverCompany's scalar fields with UnileverDataItem's, without
    /// UnileverDataID. It adds BrandName, UnitCode and HashedCnpj, which neither of the others has.
    /// </summary>
    public class UnileverData
    {
        public DateTime DateTransaction { get; set; }
        public int CompanyCode { get; set; }
        public int PdvCode { get; set; }
        public int TicketCode { get; set; }
        /// <summary>
        /// When several rows share a TicketCode, each one repeats TicketTotal, so summing it over
        /// those rows counts it once per row.
        /// </summary>
        public decimal TicketTotal { get; set; }
        public int ConsumerCode { get; set; }
        public string PaymentTypeName { get; set; }
        public string EAN { get; set; }
        public string ProductDescription { get; set; }
        public decimal ProductAmount { get; set; }
        public decimal ProductTotal { get; set; }
        public decimal ProductDiscont { get; set; }
        public string Address { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressQuarter { get; set; }
        public string AddressCity { get; set; }
        public string State { get; set; }
        public string AddressZipCode { get; set; }
        public string AddressFull { get; set; }
        public string CompanyName { get; set; }
        public int CNAE { get; set; }
        public string StatusRalsazo { get; set; }
        public string BrandName { get; set; }
        public string UnitCode { get; set; }
        public string HashedCnpj { get; set; }
    }

    public class UnileverDataItem
    {
        /// <summary>
        /// UnileverDataID is the one field here that the flat UnileverData lacks.
        /// </summary>
        public int UnileverDataID { get; set; }
        public DateTime DateTransaction { get; set; }
        public int CompanyCode { get; set; }
        public int PdvCode { get; set; }
        public int TicketCode { get; set; }
        public decimal TicketTotal { get; set; }
        public int ConsumerCode { get; set; }
        public string PaymentTypeName { get; set; }
        public string EAN { get; set; }
        public string ProductDescription { get; set; }
        public decimal ProductAmount { get; set; }
        public decimal ProductTotal { get; set; }
        public decimal ProductDiscont { get; set; }
        /// <summary>
        /// Back-reference to the owning company; null unless set.
        /// </summary>
        public UnileverCompany Company { get; set; }
    }
}
