/*
 * Builds a file name for an invoice XML document from its control timestamp, offline ID, model,
 * series and number. It then appends a suffix chosen by the control step and by whether a protocol
 * is given, and uploads the content under that name through the injected amazons3 dependency. That
 * dependency, set once by the constructor, is the only state.
 */
using System;
using System.Threading.Tasks;
using RalsaZo.Interfaces.Logging;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Interfaces.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Business
{
    /// <summary>
    /// Define the Invoice control services
    /// </summary>
    public class InvoiceIssuerControl
    {
        private readonly IAmazonS3 amazons3;

        #region Contructors

        public InvoiceIssuerControl(IAmazonS3 amazonS3)
        {
            this.amazons3 = amazonS3;
        }

        #endregion

        #region Public methods

        public async Task<string> UploadXmlInvoiceToS3Async(RequestInfoFennovio requestInfoFennovio, int installID, string invoiceOfflineID, EnumInvoiceControl invoiceControlStep, string tsControl, string content, int invoiceModel, string invoiceSerie = null, long? invoiceNumber = null, string invoiceProtocol = null)
        {
            // The offline ID is lowercased with hyphens removed, and null arguments format as
            // empty: "T1", "AB-CD", 55, "1", 10 gives "T1_abcd_55_1-10", while a null series and
            // number give "T1_abcd_55_-".
            string fileName = string.Format("{0}_{1}_{2}_{3}-{4}", tsControl, invoiceOfflineID?.ToLower().Replace("-", ""), invoiceModel, invoiceSerie, invoiceNumber);
            // A null or empty protocol picks the request suffix and any other value picks the
            // response suffix, so Send with protocol "123" ends in "_SendResponse". The
            // SendResponse step maps to the "_InquireSend" names, and the default case ignores the
            // protocol.
            switch (invoiceControlStep)
            {
                case EnumInvoiceControl.Send:
                    fileName = fileName + string.Format("{0}", string.IsNullOrEmpty(invoiceProtocol) ? "_Send" : "_SendResponse");
                    break;
                case EnumInvoiceControl.SendResponse:
                    fileName = fileName + string.Format("{0}", string.IsNullOrEmpty(invoiceProtocol) ? "_InquireSend" : "_InquireSendResponse");
                    break;
                case EnumInvoiceControl.Cancel:
                    fileName = fileName + string.Format("{0}", string.IsNullOrEmpty(invoiceProtocol) ? "_Cancel" : "_CancelResponse");
                    break;
                case EnumInvoiceControl.Invalidation:
                    fileName = fileName + string.Format("{0}", string.IsNullOrEmpty(invoiceProtocol) ? "_Invalidation" : "_InvalidationResponse");
                    break;
                case EnumInvoiceControl.Correction:
                    fileName = fileName + string.Format("{0}", string.IsNullOrEmpty(invoiceProtocol) ? "_Correction" : "_CorrectionResponse");
                    break;
                default:
                    fileName = fileName + "_Invoice";
                    break;
            }
            // The caller gets the upload call's string result unchanged.
            return await this.amazons3.UploadXmlInvoiceAsync(requestInfoFennovio, installID, fileName, content);
        }

        #endregion
    }
}
