/*
 * Describes one invoice by number and series, with its status and its certificate's type and
 * validity date. The class is tagged IgnoreAngularGenerator like ClientInstallInfo.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    [IgnoreAngularGenerator]
    public class ClientNFInfo
    {
        public int InvoiceNumber { get; set; }
        public string InvoiceSerie { get; set; }
        public string Status { get; set; }
        public string CertificateType { get; set; }
        public DateTime CertificateValidity { get; set; }

    }
}
