/*
 * Company data for invoices: names, tax registrations, per-invoice-type switches, certificate and
 * CF-e credentials, and the billing address as an IAddressInvoice. Most members are get-only; CPF,
 * SourceID and RuralProducer also have setters.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface ICompanyInvoice
    {
        string Name { get; }
        string AlternativeName { get; }
        string CNPJ { get; }
        string CPF { get; set; }
        int NfePrintOrientation { get; }
        int NfePrintOrientationHomolog { get; }
        int IdTaxRegime { get; }
        int? NfseSpecialTaxRegime { get; }
        int CrtNumber { get; }
        /// <summary>
        /// UseNfe, UseNfse, UseNfce and SendEmailNfe are ints, not bools, so their accepted values
        /// aren't fixed here.
        /// </summary>
        int UseNfe { get; }
        int UseNfse { get; }
        int UseNfce { get; }
        string NfeProvider { get; }
        string NfceProvider { get; }
        string Email { get; }
        string IE { get; }
        string IeST { get; }
        string IM { get; }
        string Phone { get; }
        string QRCodeNfceTokenID { get; }
        string QRCodeNfceTokenCsc { get; }
        /// <summary>
        /// Raw certificate bytes, paired with CertificateNfeName and CertificateNfePassword.
        /// </summary>
        byte[] Certificate { get; }
        string CertificateNfeName { get; }
        string CertificateNfePassword { get; }
        int SendEmailNfe { get; }
        string CfeActivationCode { get; }
        string CfeSerialNumber { get; }
        string CfeSignature { get; }
        int? SegmentID { get; }
        int? SourceID { get; set; }
        bool RuralProducer { get; set; }
        IAddressInvoice BillingAddressInvoice { get; }
    }
}
