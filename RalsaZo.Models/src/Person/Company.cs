/*
 * Holds a company's identity, tax registration, fiscal-document settings and addresses, and
 * exposes them to invoice code through ICompanyInvoice. BillingAddressInvoice is the only logic:
 * it hands back BillingAddress typed as IAddressInvoice, so invoice code reads whatever
 * BillingAddress was last set to.
 */
using RalsaZo.Models.Fiscal;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Person
{
    public class Company : ICompanyInvoice
    {
        public string Name { get; set; }
        public string AlternativeName { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        /// <summary>
        /// There are two orientation values, one for the homologation environment and one
        /// otherwise. Neither is range-checked here.
        /// </summary>
        public int NfePrintOrientation { get; set; }
        public int NfePrintOrientationHomolog { get; set; }
        public int IdTaxRegime { get; set; }
        public int? NfseSpecialTaxRegime { get; set; }
        public int CrtNumber { get; set; }
        /// <summary>
        /// UseNfe, UseNfse, UseNfce and UseCfe are ints rather than bools, and this class places no
        /// limit on their values.
        /// </summary>
        public int UseNfe { get; set; }
        public int UseNfse { get; set; }
        public int UseNfce { get; set; }
        public string NfeProvider { get; set; }
        public string NfceProvider { get; set; }
        public int UseCfe { get; set; }
        public int CfeModel { get; set; }
        public string CfeActivationCode { get; set; }
        public string CfeSerialNumber { get; set; }
        public string CfeSignature { get; set; }
        public string CfeBrand { get; set; }
        public string Email { get; set; }
        public string IE { get; set; }
        public string IeST { get; set; }
        public string IM { get; set; }
        public string Phone { get; set; }
        public string Whatsapp { get; set; }
        public string QRCodeNfceTokenID { get; set; }
        public string QRCodeNfceTokenCsc { get; set; }
        /// <summary>
        /// Raw certificate bytes, kept alongside the certificate name and password in the next two
        /// properties.
        /// </summary>
        public byte[] Certificate { get; set; }
        public string CertificateNfeName { get; set; }
        public string CertificateNfePassword { get; set; }
        public int SendEmailNfe { get; set; }
        public int? SegmentID { get; set; }
        public int? SourceID { get; set; }
        public bool RuralProducer { get; set; }
        public DateTime DtRegister { get; set; }

        public CompanyAddress BillingAddress { get; set; }

        /// <summary>
        /// Reads BillingAddress on every access instead of storing its own value. It follows later
        /// assignments to BillingAddress and is null when that is null.
        /// </summary>
        public IAddressInvoice BillingAddressInvoice
        {
            get
            {
                return BillingAddress;
            }
        }

        public List<CompanyAddress> Addresses { get; set; }
    }
}
