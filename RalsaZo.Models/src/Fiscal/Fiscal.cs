/*
 * Holds a company's fiscal settings: tax regime and Crt ids, the hosted certificate's file,
 * password, date and days to expiry, invoice e-mail options, CNPJ status and Nfse activities.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Models.Fiscal
{
    public class Fiscal
    {
        public int TaxRegimeID { get; set; }
        public int CrtID { get; set; }
        public bool UseHostedCertificate { get; set; }
        public string HostedCertificateFile { get; set; }
        public string HostedCertificatePassword { get; set; }
        /// <summary>
        /// The days to expiry are stored here, not computed from HostedCertificateDate.
        /// </summary>
        public int HostedCertificateDaysToExpire { get; set; }
        public DateTime? HostedCertificateDate { get; set; }
        public bool SendInvoiceEmail { get; set; }
        public string FiscalRecipientEmail { get; set; }
        public bool IsCnpjActive { get; set; }
        public List<FiscalNfseActivity> NFseActivities { get; set; }
    }
}
