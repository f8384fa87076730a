/*
 * Date-based billet listing. The response holds wrapper items, and each wraps one billet record
 * with its values, dates, customer and supplier parts, and its payment codes.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGetListByDateResponse : BaseApiResponse
    {
        public List<ListBillet> Boletos { get; set; }
        /// <summary>
        /// Total arrives separately from the list, and nothing here ties it to the number of
        /// Boletos entries.
        /// </summary>
        public int Total { get; set; }
    }

    /// <summary>
    /// Each list element nests the record one level down, so readers go through Boleto to reach the
    /// fields.
    /// </summary>
    public class ListBillet
    {
        public BilletListItem Boleto { get; set; }
    }

    public class BilletListItem
    {
        public long BoletoInId { get; set; }
        public string OurNumber { get; set; }
        public string ExternalNumber { get; set; }
        public string Identifier { get; set; }
        /// <summary>
        /// Status is a raw integer, and no enum maps its values here.
        /// </summary>
        public int Status { get; set; }
        public BilletValuesResponse Values { get; set; }
        public BilletDateResponse Date { get; set; }
        public BilletCustomerResponse Customer { get; set; }
        public BilletSupplierResponse Supplier { get; set; }
        public string Barcode { get; set; }
        public string DigitableLine { get; set; }
        public string FileName { get; set; }
    }

    public class BilletValuesResponse
    {
        public decimal PrincipalValue { get; set; }
        public decimal PaidValue { get; set; }
    }

    public class BilletDateResponse
    {
        /// <summary>
        /// All dates stay strings and are not parsed here.
        /// </summary>
        public string CreationDate { get; set; }
        public string DueDate { get; set; }
        public string Deadline { get; set; }
        public string OcurrenceDate { get; set; }
    }

    public class BilletCustomerResponse
    {
        public string CustomerName { get; set; }
        public string CustomerTaxNumber { get; set; }
    }

    public class BilletSupplierResponse
    {
        public string SupplierName { get; set; }
        public string SupplierTaxNumber { get; set; }
    }
}
