/*
 * Holds invoice data-access helpers for the current install. Each database call passes the
 * install's client id to a named command through Database.ExecuteScalar. The pre-save step for a
 * manifest control moves its XML to S3 storage and keeps only the returned URL on the record.
 */
using System;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Returns the scalar result of the command, filtered by this install and the given access
        /// key.
        /// </summary>
        public int InvoiceDisagreementCheckExists(string accessKey)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("AccessKey", accessKey);

            return Database.ExecuteScalar("InvoiceDisagreementCheckExists", parameters, logger);
        }

        #region save methods

        private bool BeforeSaveInvoiceManifestControl(InvoiceManifestControl invoiceManifestControl)
        {
            if (!String.IsNullOrEmpty(invoiceManifestControl.Xml))
            {
                // A millisecond timestamp plus a dash-free GUID keeps names distinct even for
                // uploads within the same millisecond.
                string fileName = String.Format("{0}_{1}_InvoiceManifestControl", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    // A record that already has a URL skips the upload, yet its XML is still
                    // cleared below.
                    if (String.IsNullOrEmpty(invoiceManifestControl.XmlUrl))
                    {
                        invoiceManifestControl.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.XmlInvoice, installAttributes.ClientId, fileName, invoiceManifestControl.Xml);
                    }

                    // This runs only after a successful upload or an existing URL; on an upload
                    // error, Xml stays set and false is returned.
                    invoiceManifestControl.Xml = null;
                }
                catch (Exception ex)
                {
                    string errMsg = String.Format("Invoice S3 Error -- Erro ao gravar Xml InvoiceManifestControl no S3 -- {0}", ex.Message);
                    logger.WriteError(ex, errMsg, null, MethodBase.GetCurrentMethod());
                    return false;
                }
            }

            return true;
        }

        public void ChangeInvoiceModelNfceForCfe()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            Database.ExecuteScalar("ChangeInvoiceModelNfceForCfe", parameters, logger);
        }

        #endregion
    }
}
