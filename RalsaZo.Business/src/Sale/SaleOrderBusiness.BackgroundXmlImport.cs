/*
 * Turns one queued import request into an XML import and a readable result message for the queue.
 * BackgroundImportSeveralInvoiceQueue reads the queue record and picks a path by origin. E-mail
 * imports go through ParseFilesToSaleOrder, which calls ImportSaleOrderByXml to save and bill a
 * sale order. The other origin goes to InvoiceBusiness.ParseFilesToInvoice. Both paths share an
 * errors list and an out error message, and the series and number from the XML's access key are
 * used to word the final message.
 */
using RalsaZo.Business.Fiscal;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        /// <summary>
        /// Returns IsSuccess false only when an exception escapes. Parse errors reported through
        /// parseErrorMessage still give IsSuccess true, with the errors appended to
        /// ResponseMessage.
        /// </summary>
        public QueueProcessResponse BackgroundImportSeveralInvoiceQueue(string queueID, string requestJson)
        {
            var response = new QueueProcessResponse();

            try
            {
                var invoiceQueue = JsonHelper.Deserialize<InvoiceImportQueueRecord>(requestJson);

                // RequestJson holds a single XML document as a string, which both parse paths and
                // the key extraction below read.
                var xmlInListJson = invoiceQueue.RequestJson;

                if (xmlInListJson == null)
                {
                    throw new InvalidOperationException($"Deserialize requestJson resultou em List<string> = null");
                }

                var parseErrorMessage = string.Empty;

                //Param para caso processamento seja de Nota de Venda ou outra possibilidade que não ' NFE '
                SaleOrder importedSaleOrder = null;
                Invoice invoice = null;

                var errors = new List<string>();

                // If the origin matches neither value, both results stay null, invoiceTypeName
                // stays empty, and the message carries only the error text.
                if (invoiceQueue.ImportXMLOrigin == EnumInvoiceImportQueueOrigin.EmailInvoiceAdded)
                {
                    ParseFilesToSaleOrder(errors, xmlInListJson, out importedSaleOrder, out parseErrorMessage);
                }
                else if (invoiceQueue.ImportXMLOrigin == EnumInvoiceImportQueueOrigin.SaleOrderXMLImportFeature)
                {
                    new InvoiceBusiness(installAttributes, logger).ParseFilesToInvoice(errors, xmlInListJson, out invoice,
                        out parseErrorMessage);
                }

                // Takes the Id attribute of the first infNFe or infCte element and strips its
                // "NFe"/"CTe" prefix, leaving the bare access key. Returns an empty string if
                // neither element exists.
                string getInvoiceKey(System.Xml.Linq.XDocument doc)
                {
                    var nfe = doc.Descendants()
                        .FirstOrDefault(x => (x.Name.LocalName == "infNFe") || (x.Name.LocalName == "infCte"));

                    return ((nfe == null) ? "" : nfe.Attribute("Id").Value)
                        .Replace("NFe", "")
                        .Replace("CTe", "");
                }

                var lastDocument = System.Xml.Linq.XDocument.Parse(xmlInListJson);

                var invoiceKey = getInvoiceKey(lastDocument);

                var invoiceKeyBg = new { InvoiceKey = invoiceKey };

                var invoiceKeyOrigin = invoiceKeyBg.InvoiceKey;

                // In the NF-e/CT-e access-key layout, the 3-digit series starts at offset 22 and
                // the 9-digit number at 25. A key shorter than 34 characters, including the empty
                // key, makes Substring throw, which sends control to the catch block.
                var invoiceKeyOriginSerie = invoiceKeyOrigin.Substring(22, 3);

                var invoiceKeyOriginNumber = invoiceKeyOrigin.Substring(25, 9);

                var invoiceTypeName = "";

                // ParseFilesToSaleOrder always assigns a new SaleOrder before importing, so the
                // e-mail path takes this branch even when the import failed; parseErrorMessage
                // tells success from failure.
                if (importedSaleOrder != null)
                {
                    if (parseErrorMessage != "")
                    {
                        invoiceTypeName = $"A nota {invoiceKeyOriginNumber}/{invoiceKeyOriginSerie} teve problemas ao ser importada e tentar gerar o Pedido de Venda";
                    }
                    else
                    {
                        invoiceTypeName = $"A nota {invoiceKeyOriginNumber}/{invoiceKeyOriginSerie} foi importada com sucesso e gerou o Pedido de Venda {importedSaleOrder.SaleOrderID}";
                    }
                }
                else if (invoice != null)
                {
                    if (parseErrorMessage != "")
                    {
                        invoiceTypeName = $"A nota {invoiceKeyOriginNumber}/{invoiceKeyOriginSerie} teve problemas ao ser importada e tentar gerar o registro de Nota Fiscal";
                    }
                    else
                    {
                        invoiceTypeName = $"A nota {invoiceKeyOriginNumber}/{invoiceKeyOriginSerie} foi importada com sucesso e gerou o registro de Nota Fiscal N° {invoice.InvoiceID}";
                    }   
                }

                // The "- " separator is added whether or not parseErrorMessage is empty.
                response.ResponseMessage = $"{invoiceTypeName} {"- " + parseErrorMessage}";

                response.IsSuccess = true;

                return response;
            }
            catch (Exception exc)
            {
                var errorMessage = "Erro ao processar Importação de notas em background -- Cheque se há falhas no XML do pedido";

                // Only queueID is logged, so the log entry can be matched to its queue item.
                logger.WriteError(exc, errorMessage, $"QueueID={queueID}", MethodBase.GetCurrentMethod(), null);

                response.IsSuccess = false;
                response.ResponseMessage = errorMessage;

                return response;
            }
        }
        /// <summary>
        /// Collects any import failure into the caller's errors list instead of throwing, then
        /// builds errorMessage from every entry in that list, including entries added by earlier
        /// callers.
        /// </summary>
        private void ParseFilesToSaleOrder(List<string> errors, string xml, out SaleOrder importedSaleOrder,
            out string errorMessage)
        {
            string getNfeKey(System.Xml.Linq.XDocument doc)
            {
                var nfe = doc.Descendants()
                    .FirstOrDefault(x => x.Name.LocalName == "infNFe");

                return ((nfe == null) ? "" : nfe.Attribute("Id").Value)
                    .Replace("NFe", "");
            }

            importedSaleOrder = new SaleOrder();

            var lastDocument = System.Xml.Linq.XDocument.Parse(xml);

            var nfeKey = getNfeKey(lastDocument);

            var nfeKeyBg = new { InvoiceKey = nfeKey };

            var nfeKeyOrigin = nfeKeyBg.InvoiceKey;

            // Same offsets as the caller: the series comes from offset 22 and the number from
            // offset 25, taken from the infNFe key only.
            var nfeKeyOriginSerie = nfeKeyOrigin.Substring(22, 3);

            var nfeKeyOriginNumber = nfeKeyOrigin.Substring(25, 9);

            try
            {
                var imported_SaleOrder = ImportSaleOrderByXml(xml);
                importedSaleOrder = imported_SaleOrder;
            }
            catch (Exception exc)
            {
                // int.Parse drops leading zeros, so number "000001234" with series "001" is
                // reported as "Nota 1234/001: ...".
                errors.Add(
                    $"Nota {int.Parse(nfeKeyOriginNumber)}/{nfeKeyOriginSerie}: {exc.Message}");
            }


            errorMessage = "";

            if (errors.Count > 0)
            {
                // With two errors, the message is the header followed by two lines, each starting
                // "\n -- ".
                errorMessage = $"Durante o processo de importação ocorreram {errors.Count()} erro: ";
                foreach (var error in errors)
                {
                    errorMessage += $"\n -- {error}";
                }
            }
        }
        /// <summary>
        /// Parses, saves, bills and prepares a sale order from the XML. On any failure it removes
        /// the saved order and rethrows with only the inner message kept.
        /// </summary>
        private SaleOrder ImportSaleOrderByXml(string xml)
        {
            var savedSaleOrder = new SaleOrder();

            var newSaleOrder = new SaleOrder();

            try
            {
                // Passing null as the first argument makes ImportSaleOrder build the order from
                // the XML string alone.
                newSaleOrder = ImportSaleOrder(null, xml);

                newSaleOrder.IsImported = true;

                //Seta toda a informação necessária para salvar o pedido
                savedSaleOrder = new SaleOrderBusiness(installAttributes, logger).Save(newSaleOrder);

                //Processa o faturamento do pedido
                savedSaleOrder = new SaleOrderBusiness(installAttributes, logger).Bill(savedSaleOrder.SaleOrderID, newSaleOrder.IsImported.GetValueOrDefault() ? savedSaleOrder.IssueDate : installAttributes.GetNow());

                newSaleOrder = new SaleOrderBusiness(installAttributes, logger).PrepareImportedSaleOrder(newSaleOrder, savedSaleOrder);
            }
            catch (Exception ex)
            {
                // Get is checked first so that Delete runs only when Save got far enough to
                // persist the order.
                if (new SaleOrderBusiness(installAttributes, logger).Get(savedSaleOrder.SaleOrderID) != null)
                {
                    // Deleto o pedido pois não foi realizado todo o processo com sucesso
                    new SaleOrderDataAccess(installAttributes, logger).Delete(savedSaleOrder.SaleOrderID);
                }

                throw new InvalidOperationException($"Erro ao importar o xml -- {ex.Message}");
            }

            return newSaleOrder;
        }
    }
}
