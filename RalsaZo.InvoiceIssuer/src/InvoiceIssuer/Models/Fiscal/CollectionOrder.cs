/*
 * Plain data record of an invoice collection order, carrying its id, Serial, OccNumber, emission
 * date, CNPJ, IE, UF, internal code and phone.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using System;

    public class CollectionOrder
    {
        public int InvoiceCollectionOrderID { get; set; }
        public string Serial { get; set; }
        public int OccNumber { get; set; }
        public DateTime EmissionDate { get; set; }
        public string CNPJ { get; set; }
        public string InternalCode { get; set; }
        public string IE { get; set; }
        public string UF { get; set; }
        public string Phone { get; set; }
    }
}
