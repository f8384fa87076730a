/*
 * One container with its identification, seals and two separate information lists, NF and NFE;
 * each list is null until assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceContainerDetail
    {
        public int InvoiceContainerDetailID { get; set; }        
        public string ContainerIdentification { get; set; }
        public List<InvoiceSeal> Seals { get; set; }
        public List<InvoiceInformation> NFInformationList { get; set; }
        public List<InvoiceInformation> NFEInformationList { get; set; }

    }
    
}
