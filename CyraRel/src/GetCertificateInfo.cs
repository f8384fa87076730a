/*
 * Dialog that lets the user confirm a certificate and returns its CNPJ. ShowDialog sets the
 * request and a default cancelled response, the base form handles choosing and running, and
 * Execute reads the CNPJ from the certificate's simple name.
 */
using CyraRel.Models;
using RalsaZo.InvoiceIssuer.Business;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Escolha de um certificado para informar ao ERP o CNPJ dele (LoadCertificateInfoResponse.certificateCnpj)
    /// </summary>
    public class GetCertificateInfo : FiscalDocumentForm
    {
        public GetCertificateInfo() : base("Certificado digital", "Confirmar", 0)
        {
            // Shows the saved certificate on load but, unlike UseSavedCertificate, waits for the
            // user to confirm.
            Load += (sender, e) => ShowCertificate(UtilsCertificate.GetSavedCertificate(ServiceRequest.installId));
        }

        public static DialogResult ShowDialog(IWin32Window owner, BaseRequest serviceRequest, out BaseResponse serviceResponse)
        {
            using (var form = new GetCertificateInfo())
            {
                form.ServiceRequest = serviceRequest;
                // This is the result the caller gets when the dialog closes without a successful
                // run.
                form.ServiceResponse = new BaseResponse(false, "Processo cancelado");
                DialogResult dialogResult = form.ShowDialog(owner);
                serviceResponse = form.ServiceResponse;
                return dialogResult;
            }
        }

        /// <summary>
        /// O CNPJ vem do nome do titular ICP-Brasil ("RAZÃO SOCIAL:CNPJ")
        /// </summary>
        protected override BaseResponse Execute(InvoiceIssuerBusiness invoiceIssuerBusiness)
        {
            var certificate = selectedCertificate.X509Certificate;
            // An expired certificate gives a failed response, yet the dialog still closes with OK.
            if (certificate.NotAfter < DateTime.Now)
                return new BaseResponse(false, "Certificado vencido");

            string name = certificate.GetNameInfo(X509NameType.SimpleName, false);
            // Takes the text after the last colon and keeps only its digits, so
            // EMPRESA:12.345.678/0001-95 gives 12345678000195. Without a colon LastIndexOf returns
            // -1 and the whole name is scanned; any digit count other than 14 leaves
            // certificateCnpj null.
            string cnpj = new string(name.Substring(name.LastIndexOf(':') + 1).Where(char.IsDigit).ToArray());
            return new LoadCertificateInfoResponse(new BaseResponse(true, name)) { certificateCnpj = cnpj.Length == 14 ? cnpj : null };
        }
    }
}
