/*
 * References one related invoice inside a container: its type, series, number, Danfe field and
 * prorated measure, linked to the container by InvoiceContainerDetailID.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceInformation
    {
        public int InvoiceInformationID { get; set; }
        public int InvoiceContainerDetailID { get; set; }
        public int InvoiceInformationTypeID { get; set; }
        public string Serie { get; set; }
        public string Number { get; set; }
        public string Danfe { get; set; }
        public Double? ProratedUnitMeasure { get; set; }
        
    }

}
