using System;
using System.Xml.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RalsaZo.Models.Partners.Eccomerce.Moovin;
using Convert = System.Convert;
using ModelInvoiceIssueSummary = RalsaZo.Models.Fiscal.InvoiceIssueSummary;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {        
        /// <summary>
        /// Monta modelo final da nota de venda que será enviado para Moovin
        /// </summary>
        /// <param name="invoiceIssueSummary" type="RalsaZo.Models.Fiscal.InvoiceIssueSummary"></param>
        /// <param name="saleOrderID" type="int">Id do pedido de venda realizado no Erp.</param>
        ///<return type="RalsaZo.Models.Partners.Eccomerce.Moovin.OrderInvoice">Devolve um objeto para ser enviado na requisição PUT de nota de venda</return>
        private OrderInvoice CreateOrderInvoice(ModelInvoiceIssueSummary invoiceIssueSummary, int saleOrderID)
        {
            // The S3 key is the Danfe value plus ".xml", so the stored file must be named after
            // the invoice access key.
            var xmlName = $"{invoiceIssueSummary.Danfe}.xml";
            // Stays empty when the lookup throws, and the invoice is still sent with an empty
            // link.
            var xmlDownloadUrl = string.Empty;

            try
            {
                // Any exception from the storage lookup is swallowed, so a storage configuration
                // error never stops the invoice record from being built.
                xmlDownloadUrl = AmazonHelper.GetUrlItem(AmazonHelper.S3Places.Invoice, installAttributes.ClientId, xmlName);
            }
            catch
            {
                //Faz nada
            }

            // Every field but the link is copied straight from the summary, and the ERP sale order
            // id becomes OrderID.
            return new OrderInvoice
            {
                OrderID = saleOrderID,
                InvoiceNumber = invoiceIssueSummary.InvoiceNumber,
                InvoiceSerie = invoiceIssueSummary.InvoiceSerie,
                Danfe = invoiceIssueSummary.Danfe,
                IssueDate = invoiceIssueSummary.IssueDate,
                XmlDownloadUrl = xmlDownloadUrl
            };
        }
        
        /// <summary>
        /// Converte a Tag do produto na nota para int para ser compatível com a Models
        /// </summary>
        /// <param name="det">path da tag det da nota no xml</param>
        /// <returns>Int da identificação do item na nota</returns>
        internal static int GetItemNumber(XElement det) =>   
                (det != null) ? ((det.Attribute("nItem").Value != "") ? Convert.ToInt32(det.Attribute("nItem").Value) : 0) : 0;
    }
}
