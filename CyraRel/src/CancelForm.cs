/*
 * Cancels an issued invoice through InvoiceIssuerBusiness, using the certificate selected in the
 * base fiscal document form. ShowDialog first stores a failed "Processo cancelado" response, so
 * the caller receives that unless ServiceResponse is replaced while the dialog is open. On load,
 * the request JSON is read into a RequestInvoice, its number and series are shown, and
 * UseSavedCertificate is called. Execute attaches the certificate, waits for the cancellation and
 * packs the result into a CancelResponse whose extra fields are JSON strings.
 */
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
    /// Cancelamento da nota (evento 110111) assinado com o certificado escolhido e enviado à SEFAZ
    /// </summary>
    public class CancelForm : FiscalDocumentForm
    {
        private RequestInvoice requestInvoice;

        public CancelForm() : base("Cancelamento de nota", "Cancelar nota", 0)
        {
            Load += CancelForm_Load;
        }

        public static DialogResult ShowDialog(IWin32Window owner, CancelRequest serviceRequest, out CancelResponse serviceResponse)
        {
            using (var form = new CancelForm())
            {
                form.ServiceRequest = serviceRequest;
                // Default outcome, returned when the dialog closes without another response being
                // stored.
                form.ServiceResponse = new CancelResponse(new BaseResponse(false, "Processo cancelado"));
                DialogResult dialogResult = form.ShowDialog(owner);
                serviceResponse = (CancelResponse)form.ServiceResponse;
                return dialogResult;
            }
        }

        private void CancelForm_Load(object sender, EventArgs e)
        {
            var request = (CancelRequest)ServiceRequest;
            // Without the serialized request there is nothing to cancel, so the method returns
            // early and requestInvoice stays null.
            if (string.IsNullOrEmpty(request.ZenvoVoCancelRequest))
            {
                Fail("CancelRequest não informado.");
                return;
            }

            requestInvoice = JsonConvert.DeserializeObject<RequestInvoice>(request.ZenvoVoCancelRequest);
            lblNfeType.Text = string.Format("Cancelamento da nota {0} série {1}", requestInvoice.invoice.InvoiceNumber, requestInvoice.invoice.InvoiceSerie);
            UseSavedCertificate();
        }

        protected override BaseResponse Execute(InvoiceIssuerBusiness invoiceIssuerBusiness)
        {
            requestInvoice.certificate = selectedCertificate;
            // GetAwaiter().GetResult() blocks until the cancellation finishes and rethrows its
            // exception directly, not wrapped in an AggregateException.
            var cancelResponse = invoiceIssuerBusiness.CancelAsync(null, requestInvoice).GetAwaiter().GetResult();

            var response = new CancelResponse(new BaseResponse(cancelResponse.success, Message(cancelResponse)));
            // errorMessage is filled only on failure, and then carries the same text as message.
            if (!cancelResponse.success)
                response.errorMessage = response.message;
            response.InvoiceJson = JsonConvert.SerializeObject(cancelResponse.invoice);
            // The null-conditional chain stores a null XmlCancel when the result has no file or no
            // response, instead of throwing.
            response.ZenvoVoCancelResponse = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "XmlCancel", cancelResponse.file?.response?.xml },
                { "Protocol", cancelResponse.protocol },
                { "TimeStamp", cancelResponse.protocolDate },
            });
            return response;
        }
    }
}
