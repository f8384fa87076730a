/*
 * Holds certificate content only as a raw byte array, with no parsing or checks.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class CertificateData
    {
        /// <summary>
        /// RawCertificateData
        /// </summary>
        public Byte[] RawData { get; set; }
    }
}
