/*
 * Creates e-signature documents for sale orders and sale budgets and keeps local records of them
 * in step with the signing service. SaveDocumentToSign renders the order as HTML, converts it to
 * an A4 PDF in base64, and builds the request and signer external IDs. It uploads the document
 * through ZapSignApiClient and then inserts or updates the stored record. Webhook events later
 * update or delete that record by external ID. GetDocumentSign finds it by the same
 * "{ClientId}-{origin}-{orderID}" key that CreateDocRequest writes, so the two formats must stay
 * identical.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.Mail;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.Common;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Person;
using RalsaZo.Models.Partners.ZapSign;
using RalsaZo.Utils;
using Newtonsoft.Json;

namespace RalsaZo.Business.Partners.ZapSign
{
    public class ZapSignBusiness
    {
        public InstallAttributes InstallAttributes { get; set; }
        public ILogger Logger { get; set; }
        
        public ZapSignBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
        }

        /// <summary>
        /// A documentSignID of 0 inserts a new record and any other value updates the existing one;
        /// the ID itself is not passed on. The signer objects in the caller's list are changed in
        /// place to carry external IDs.
        /// </summary>
        public Doc SaveDocumentToSign(int orderID, OrderOriginEnum orderOrigin, List<SignerCreate> signerList, int documentSignID = 0)
        {
            bool returnHtml = true;
            string fileName = $"Document_{orderID}_[{orderOrigin}]";
            string documentOrderHtml = GetDocumentOrderHtml(orderID, orderOrigin, returnHtml);
            string base64Pdf = ConvertOrderHtmlToBase64(documentOrderHtml, fileName);
            
            DocCreate documentRequest = CreateDocRequest(orderOrigin, orderID);
            CreateSignerExternalID(signerList, orderOrigin, orderID);
            documentRequest.signers = signerList;
            documentRequest.base64_pdf = base64Pdf;

            ZapSignApiClient zapSignApiClient = new ZapSignApiClient(Logger);
            Doc doc = zapSignApiClient.CreateDocumentUpload(documentRequest);//CHAMADA API ZAPSIGN

            doc.created_at = ConvertDocumentDate(doc.created_at).Value;

            // The insert also stores the order origin as its int value, while the update takes
            // only the returned document.
            if (documentSignID == 0)
            {
                ZapSignDataAccess zapSignDataAccess = new ZapSignDataAccess(InstallAttributes, Logger);
                zapSignDataAccess.DocumentToSignInsert(doc, (int)orderOrigin);
            }
            else
            {
                ZapSignDataAccess zapSignDataAccess = new ZapSignDataAccess(InstallAttributes, Logger);
                zapSignDataAccess.DocumentToSignUpdate(doc);
            }

            return doc;
        }

        /// <summary>
        /// Origins other than SaleOrder and SaleBudget give an empty string, which is still
        /// converted into a PDF and uploaded.
        /// </summary>
        private string GetDocumentOrderHtml(int orderID, OrderOriginEnum orderOrigin, bool returnHtml)
        {
            switch (orderOrigin)
            {
                case OrderOriginEnum.SaleOrder:
                    SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(InstallAttributes, Logger);
                    return saleOrderBusiness.GetPrintableSaleOrder(orderID, returnHtml); 

                case OrderOriginEnum.SaleBudget:
                    SaleBudgetBusiness saleBudgetBusiness = new SaleBudgetBusiness(InstallAttributes, Logger);
                    return saleBudgetBusiness.GetPrintableSaleBudget(orderID, returnHtml);

                case OrderOriginEnum.None:
                default:
                    return string.Empty;
            }
        }

        private string ConvertOrderHtmlToBase64(string documentOrderHtml, string fileName)
        {
            return Convert.ToBase64String(PDF.HtmlToPdf(documentOrderHtml, fileName, null, 1.5, 1.5, 0, 0, PaperSizeEnum.A4));
        }

        private DocCreate CreateDocRequest(OrderOriginEnum orderOrigin, int orderID)
        {
            CompanyBusiness companyBusiness = new CompanyBusiness(InstallAttributes, Logger);
            Company company = companyBusiness.Get(false);
            ApplicationEnvironmentEnum environment = Application.GetEnvironment();

            DocCreate docCreate = new DocCreate();
            // Every environment other than Production creates sandbox documents.
            docCreate.sandbox = (environment == ApplicationEnvironmentEnum.Production) ? false : true;
            docCreate.brand_name = company.Name;
            // With ClientId 42, an origin value of 1 and order 17, this gives "42-1-17". The
            // company email is added as the only observer.
            docCreate.external_id = $"{InstallAttributes.ClientId}-{(int)orderOrigin}-{orderID}";
            docCreate.folder_path = InstallAttributes.ClientId.ToString();
            docCreate.observers = new List<string>() { company.Email};

            return docCreate;
        }

        private void CreateSignerExternalID(List<SignerCreate> signerList, OrderOriginEnum orderOrigin, int orderID)
        {
            // Appends each signer's email to the document key, which lets UpdateDocumentToSign
            // match the signer named in a webhook.
            signerList.ForEach(x => { x.external_id = $"{InstallAttributes.ClientId}-{(int)orderOrigin}-{orderID}-{x.email}"; } );
        }

        /// <summary>
        /// Converts a date into the "E. South America Standard Time" zone, and null stays null.
        /// TimeZoneInfo throws TimeZoneNotFoundException where that zone ID is not installed.
        /// </summary>
        private DateTime? ConvertDocumentDate(DateTime? date)
        {
            if (!date.HasValue)
                return null;

            var easternZone = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time");
            return TimeZoneInfo.ConvertTime(date.Value, easternZone);
        }
        /// <summary>
        /// Every signer is added as a recipient, but the approval link carries only the first
        /// signer's token. Any exception, including one from an empty signer list, is logged and
        /// not rethrown.
        /// </summary>
        public void SendEmailDocument(Doc doc)
        {
            try
            {
                EmailConfig config = EmailConfig.CreateFromAppSettings();; 
                config.FromAddress = new MailAddress("no-reply@app.example");
                
                doc.signers.ForEach(signer => { config.ToAddressList.Add(new MailAddress(signer.email)); });
                
                string subject = $"Link de aprovação do orçamento";
                string body = $"Segue anexo contendo o link para a aprovação do orçamento \"https://{InstallAttributes.Domain}.app.example/assinar-documento.html?fennovio-signer-token={doc.signers[0].token}\"";
                
                Application.SendEmail(Logger, config, subject, body, false, null);
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception, "erro no metado SendEmailDocument()");

            }
        }

        /// <summary>
        /// Event types other than doc_signed and doc_deleted are ignored.
        /// </summary>
        public void ProcessWebHook(WebhookDoc webhookDoc)
        {
            string webhookType = webhookDoc.event_type;
            if (webhookType == "doc_signed")
            {
                UpdateDocumentToSign(webhookDoc);
            }
            else if (webhookType == "doc_deleted")
            {
                DeleteDocumentToSign(webhookDoc.external_id);
            }
         }
        
        private void UpdateDocumentToSign(WebhookDoc doc)
        {

            // Keeps only the signer whose external_id matches signer_who_signed, so the update
            // carries just that signer, with signed_at converted.
            doc.signers?.RemoveAll(x => x.external_id != doc.signer_who_signed.external_id);
            doc.signers?.ForEach(x => { x.signed_at = ConvertDocumentDate(x.signed_at); });
            
            ZapSignDataAccess zapSignDataAccess = new ZapSignDataAccess(this.InstallAttributes, this.Logger);
            zapSignDataAccess.DocumentToSignUpdate(doc);
        }

        private void DeleteDocumentToSign(string externalID)
        {
            ZapSignDataAccess zapSignDataAccess = new ZapSignDataAccess(this.InstallAttributes, this.Logger);
            zapSignDataAccess.DocumentToSignDelete(externalID); 
        }

        public Doc GetDocumentSign(int orderID, OrderOriginEnum orderOrigin)
        {
            string externalID =CreateExternalIDToGet(orderID, orderOrigin);

            ZapSignDataAccess zapSignDataAccess = new ZapSignDataAccess(this.InstallAttributes, this.Logger);
            return zapSignDataAccess.DocumentSignGet(externalID); 
        }
        
        /// <summary>
        /// Must match the external_id format built in CreateDocRequest, or lookups find nothing.
        /// </summary>
        private string CreateExternalIDToGet(int orderID, OrderOriginEnum orderOrigin)
        {
            return $"{InstallAttributes.ClientId}-{(int)orderOrigin}-{orderID}";
        }
        
        /// <summary>
        /// Reads the boolean person attribute for sending documents to sign. If it is absent, saves
        /// it with the values shown and reads it again, returning whatever that second read gives.
        /// </summary>
        public PersonAttribute GetPersonAttributeForZapSign()
        {
            var personAttribute = new PersonBusiness(InstallAttributes, Logger).GetPersonAttribute((int)TipoAtributoEnum.Boolean, (int)AtributoEnum.EnviarDocumentoParaAssinatura);

            if (personAttribute == null)
            {
                new PersonBusiness(InstallAttributes, Logger).SavePersonAttribute(
                    0, (int)TipoAtributoEnum.Boolean, (int)AtributoEnum.EnviarDocumentoParaAssinatura, "5");
                
                personAttribute = new PersonBusiness(InstallAttributes, Logger).GetPersonAttribute(
                    (int)TipoAtributoEnum.Boolean, (int)AtributoEnum.EnviarDocumentoParaAssinatura);
            }

            return personAttribute;
        }
        
    }
}
