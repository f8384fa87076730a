using CyraRel.Models;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Business;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Inutilização de uma faixa de números assinada com o certificado escolhido e enviada à SEFAZ
    /// </summary>
    public class SkipNumberForm : FiscalDocumentForm
    {
        private RequestInvoice requestInvoice;

        public SkipNumberForm() : base("Inutilização de numeração", "Inutilizar", 0)
        {
            Load += SkipNumberForm_Load;
        }

        /// <summary>
        /// ServiceResponse is preset to a cancelled failure. A dialog closed before Execute runs
        /// still hands the caller a non-null SkipNumberResponse.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, SkipNumberRequest serviceRequest, out SkipNumberResponse serviceResponse)
        {
            using (var form = new SkipNumberForm())
            {
                // ServiceRequest must be set before ShowDialog, because the Load handler reads it
                // as soon as the form opens.
                form.ServiceRequest = serviceRequest;
                form.ServiceResponse = new SkipNumberResponse(new BaseResponse(false, "Processo cancelado"));
                DialogResult dialogResult = form.ShowDialog(owner);
                serviceResponse = (SkipNumberResponse)form.ServiceResponse;
                return dialogResult;
            }
        }

        private void SkipNumberForm_Load(object sender, EventArgs e)
        {
            var request = (SkipNumberRequest)ServiceRequest;
            // An empty payload fails before deserializing, so requestInvoice stays null.
            if (string.IsNullOrEmpty(request.ZenvoVoSkipNumberRequest))
            {
                Fail("SkipNumberRequest não informado.");
                return;
            }

            requestInvoice = JsonConvert.DeserializeObject<RequestInvoice>(request.ZenvoVoSkipNumberRequest);
            var skipNumber = requestInvoice.skipNumber;
            // The null-conditionals let a payload without skipNumber still show the label, with
            // blank numbers and series.
            lblNfeType.Text = string.Format("Inutilização dos números {0} a {1} da série {2}", skipNumber?.StartNumber, skipNumber?.EndNumber, skipNumber?.InvoiceSerie);
            UseSavedCertificate();
        }

        protected override BaseResponse Execute(InvoiceIssuerBusiness invoiceIssuerBusiness)
        {
            // The certificate chosen on the form is attached just before sending. This relies on
            // Load having set requestInvoice.
            requestInvoice.certificate = selectedCertificate;
            // Blocks the calling UI thread until the async call finishes.
            var skipNumberResponse = invoiceIssuerBusiness.SkipNumberAsync(null, requestInvoice).GetAwaiter().GetResult();

            var response = new SkipNumberResponse(new BaseResponse(skipNumberResponse.success, Message(skipNumberResponse)));
            // errorMessage is only filled on failure and then repeats the message.
            if (!skipNumberResponse.success)
                response.errorMessage = response.message;
            // A response without file parts yields null values for SentXml and ProtocolXml rather
            // than missing keys.
            response.ZenvoVoSkipNumberResponse = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Code", skipNumberResponse.code },
                { "Protocol", skipNumberResponse.protocol },
                { "SentXml", skipNumberResponse.file?.request?.xml },
                { "ProtocolXml", skipNumberResponse.file?.response?.xml },
            });
            return response;
        }
    }
}
