/*
 * Builds the small HTML status pages shown during a bar tab payment: one while waiting for
 * confirmation, one after cancellation and one after completion. Each public method passes a fixed
 * title and message to GetPage. GetPage HTML-encodes them together with the application title and
 * returns the page as UTF-8 bytes in a new stream.
 */
using CyraRel.Models;
using System.IO;
using System.ServiceModel.Web;
using System.Text;
using System.Web;

namespace CyraRel.BusinessDesktop
{
    /// <summary>
    /// Páginas do pagamento da comanda: início, cancelamento e retorno do pagamento
    /// </summary>
    public class BarTabPayment
    {
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public Stream GetPaymentPage()
        {
            return GetPage("Pagamento da comanda", "Aguardando a confirmação do pagamento.");
        }

        public Stream GetPaymentCancelPage()
        {
            return GetPage("Pagamento cancelado", "O pagamento foi cancelado. Você já pode fechar esta janela.");
        }

        public Stream GetPaymentReturnPage()
        {
            return GetPage("Pagamento concluído", "O pagamento foi concluído. Você já pode fechar esta janela.");
        }

        private Stream GetPage(string title, string message)
        {
            // The page title joins the application title and the page title with " - ", and the
            // heading repeats the page title. Every inserted value is HTML-encoded, so a title
            // containing "<" or "&" shows as text instead of markup.
            var html = string.Format("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{0} - {1}</title></head><body><h1>{1}</h1><p>{2}</p></body></html>",
                HttpUtility.HtmlEncode(appGlobalConfiguration.APPLICATION_TITLE),
                HttpUtility.HtmlEncode(title),
                HttpUtility.HtmlEncode(message));

            // Outside a WCF web operation there is no current context, so the content type is not
            // set and only the stream is returned.
            if (WebOperationContext.Current != null)
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/html; charset=utf-8";

            return new MemoryStream(Encoding.UTF8.GetBytes(html));
        }
    }
}
