/*
 * Three extension methods turn ZenvoVo's send, inquire and cancel results into
 * ResponseInvoiceIssuer through one private builder. Each fills in what its result type has and
 * passes null for the rest. The builder files the sent and received XML under file.request and
 * file.response, and adds an error entry only on failure.
 */
using System.Collections.Generic;
using RalsaZo.Models;

namespace RalsaZo.Utils.ZenvoVoHelper
{
    /// <summary>
    /// ZenvoVo results in the shape the ERP keeps for every fiscal document call.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// The invoice in ZenvoVo's form; the requests send the ERP invoice beside it, so only its
        /// model is carried here.
        /// </summary>
        public static ZenvoVoInvoice CastToZenvoVoInvoice(RalsaZo.Models.Fiscal.Invoice invoice)
        {
            // A null invoice throws NullReferenceException here.
            return new ZenvoVoInvoice { id_invoice_model = invoice.InvoiceModel };
        }

        public static ResponseInvoiceIssuer SendResponseToResponseInvoiceIsser(this SendResponse sendResponse)
        {
            // SendResponse has no message or code, so a failed send yields one error entry whose
            // message is null.
            return ToResponseInvoiceIssuer(sendResponse.Success, null, null, sendResponse.SentXml, sendResponse.SentXmlUrl, sendResponse.ReceivedXml);
        }

        public static ResponseInvoiceIssuer InquireResponseToResponseInvoiceIssuer(this InquireResponse inquireResponse)
        {
            // Code is an int, so an inquiry always gets a non-null code string, e.g. 0 becomes
            // "0".
            return ToResponseInvoiceIssuer(inquireResponse.Success, inquireResponse.Message, inquireResponse.Code.ToString(), inquireResponse.SentXml, inquireResponse.SentXmlUrl, inquireResponse.ReceivedXml);
        }

        public static ResponseInvoiceIssuer CancelResponseToResponseInvoiceIssuer(this CancelResponse cancelResponse)
        {
            return ToResponseInvoiceIssuer(cancelResponse.Success, cancelResponse.Message, null, cancelResponse.SentXml, cancelResponse.SentXmlUrl, cancelResponse.ReceivedXml);
        }

        private static ResponseInvoiceIssuer ToResponseInvoiceIssuer(bool success, string message, string code, string sentXml, string sentXmlUrl, string receivedXml)
        {
            // On success errors stays null; on failure it holds one Error repeating the
            // description, e.g. a failed cancel with message "x" gives description "x" and errors
            // [{message: "x"}].
            return new ResponseInvoiceIssuer
            {
                success = success,
                description = message,
                code = code,
                SentXmlUrl = sentXmlUrl,
                file = new ResponseInvoiceIssuer.File
                {
                    request = new ResponseInvoiceIssuer.File.Type { xml = sentXml },
                    response = new ResponseInvoiceIssuer.File.Type { xml = receivedXml }
                },
                errors = success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = message } }
            };
        }
    }
}
