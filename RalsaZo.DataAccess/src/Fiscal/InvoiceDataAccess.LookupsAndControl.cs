/*
 * Runs the invoice stored procedures for deleting an invoice, checking whether one exists,
 * resolving one by offline ID, origin key, number or order, and writing control and
 * manifest-control rows. Every method that builds a DynamicParameters set first adds
 * installAttributes.ClientId, so each procedure call is limited to the current install. The set
 * then goes to Utils.Database together with the shared logger and the procedure name. Lookups that
 * return an Invoice first fetch only an integer ID and then load the full record through Get. The
 * insert and update methods send an optional column only when it has a value.
 */
using Dapper;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Removes the invoice through the InvoiceDelete procedure. Of the calls here, this is the
        /// only one that passes a fourth argument (180) to Utils.Database.
        /// </summary>
        public void Delete(int invoiceID)
        {
            DynamicParameters parameters = new DynamicParameters();
            // The install ID goes into every procedure call in this class, so one install's calls
            // do not reach another install's rows.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceID", invoiceID);

            Utils.Database.Execute("InvoiceDelete", parameters, logger, 180);
        }

        /// <summary>
        /// The enums are cast to int because the procedure takes integer codes. The method returns
        /// the procedure's scalar unchanged, so the caller decides how to read it.
        /// </summary>
        public int ExistAnyInvoice(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, int key)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("origin", (int)origin);
            parameters.Add("key", key);
            parameters.Add("invoiceModel", (int)invoiceModel);

            return Utils.Database.ExecuteScalar("ExistAnyInvoice", parameters, logger);
        }
        /// <summary>
        /// Overload keyed by the string offlineID instead of the int key. It calls a different
        /// procedure, ExistAnyInvoiceByOfflineID.
        /// </summary>
        public int ExistAnyInvoice(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("origin", (int)origin);
            parameters.Add("offlineID", offlineID);
            parameters.Add("invoiceModel", (int)invoiceModel);

            return Utils.Database.ExecuteScalar("ExistAnyInvoiceByOfflineID", parameters, logger);
        }

        /// <summary>
        /// Takes two round trips: the procedure returns only an ID, and Get loads the full invoice.
        /// For example, a scalar of 0 returns null at once, and a scalar of 512 returns Get(512).
        /// </summary>
        public Invoice GetInvoiceByOfflineID(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("origin", (int)origin);
            parameters.Add("offlineID", offlineID);
            parameters.Add("invoiceModel", (int)invoiceModel);

            int invoiceID = Utils.Database.ExecuteScalar("GetInvoiceByOfflineID", parameters, logger);
            // 0 is the "no match" value. No Get call is made for it, so the caller receives null
            // rather than an empty Invoice.
            if (invoiceID == 0)
            {
                return null;
            }
            else
            {
                return Get(invoiceID);
            }
        }

        /// <summary>
        /// Same two-step lookup as GetInvoiceByOfflineID, but keyed by a long originKey. Note that
        /// ExistAnyInvoice takes its key as an int.
        /// </summary>
        public Invoice GetInvoiceByOriginKey(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, long originKey)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("origin", (int)origin);
            parameters.Add("originKey", originKey);
            parameters.Add("invoiceModel", (int)invoiceModel);

            int invoiceID = Utils.Database.ExecuteScalar("GetInvoiceByOriginKey", parameters, logger);
            if (invoiceID == 0)
            {
                return null;
            }
            else
            {
                return Get(invoiceID);
            }
        }

        /// <summary>
        /// Calls the same GetInvoiceByOfflineID procedure but stops at the ID. A miss reaches the
        /// caller as 0 rather than null, and the full invoice is never loaded.
        /// </summary>
        public int GetInvoiceIDByOfflineID(InvoiceModelEnum invoiceModel, InvoiceOriginEnum origin, string offlineID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("origin", (int)origin);
            parameters.Add("offlineID", offlineID);
            parameters.Add("invoiceModel", (int)invoiceModel);

            return Utils.Database.ExecuteScalar("GetInvoiceByOfflineID", parameters, logger);
        }

        /// <summary>
        /// Unlike the methods above, this one takes the model as a plain int. It also sends the
        /// invoice's own ID together with CNPJ, series, number and danfe.
        /// </summary>
        public int CheckExistInvoiceIssuedByInvoiceNumber(int invoiceID, string companyCNPJ, int invoiceModel, string invoiceSerie, long invoiceNumber, string danfe, bool? inHomologation = false)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("invoiceID", invoiceID);
            // The CNPJ text goes through three string extensions and then ToInt64Nullable, so the
            // procedure receives a nullable long instead of the formatted text.
            long? companyCNPJToLong = companyCNPJ.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters().ToInt64Nullable();
            parameters.Add("companyCNPJ", companyCNPJToLong);
            parameters.Add("invoiceModel", invoiceModel);
            parameters.Add("invoiceSerie", invoiceSerie);
            parameters.Add("invoiceNumber", invoiceNumber);
            parameters.Add("danfe", danfe);
            // inHomologation defaults to false but is a bool?, so a caller that passes null
            // explicitly sends null to the procedure.
            parameters.Add("inHomologation", inHomologation);


            // Returns the procedure's scalar as is. This method applies no 0-to-null mapping.
            return Utils.Database.ExecuteScalar("GetInvoiceByInvoiceNumber", parameters, logger);
        }

        /// <summary>
        /// Maps each row to the InvoiceControl type aliased from the InvoiceIssuer models
        /// namespace, not to a type in RalsaZo.Models.Fiscal.
        /// </summary>
        public List<InvoiceControl> InvoiceControlList(int invoiceID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceID", invoiceID);

            return Utils.Database.Query<InvoiceControl>("InvoiceControlList", parameters, logger);
        }

        /// <summary>
        /// Returns the procedure's scalar. Only InstallID, InvoiceID and useDesktop are sent every
        /// time; each other column is added only when the caller supplies a value.
        /// </summary>
        public int InvoiceControlInsert(int invoiceID, DateTime? issueDate, int? sendStatusID, string sendStatusName, string receipt, string lastResponse, int? lastResponseCode, string xml, string xmlUrl, int? applicationID, bool useDesktop, DateTime? certificateValidity, string certificateIssuer, string certificateType, string certificateSubject)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceID", invoiceID);
            // useDesktop is a non-nullable bool, so unlike the optional columns it is always sent,
            // including when it is false.
            parameters.Add("useDesktop", useDesktop);

            // Nullable values are added only when HasValue is true. A null argument means the
            // procedure is called without that parameter at all, not with a null value.
            if (issueDate.HasValue)
            {
                parameters.Add("issueDate", issueDate);
            }
            if (sendStatusID.HasValue)
            {
                parameters.Add("sendStatusID", sendStatusID);
            }
            // string.IsNullOrEmpty treats "" the same as null. An empty status name is therefore
            // not sent, so this method cannot pass an empty string to the procedure.
            if (!string.IsNullOrEmpty(sendStatusName))
            {
                parameters.Add("sendStatusName", sendStatusName);
            }
            if (!string.IsNullOrEmpty(receipt))
            {
                parameters.Add("receipt", receipt);
            }
            if (!string.IsNullOrEmpty(lastResponse))
            {
                parameters.Add("lastResponse", lastResponse);
            }
            if (lastResponseCode.HasValue)
            {
                parameters.Add("lastResponseCode", lastResponseCode);
            }
            if (!string.IsNullOrEmpty(xmlUrl))
            {
                parameters.Add("xmlUrl", xmlUrl);
            }
            if (applicationID.HasValue)
            {
                parameters.Add("applicationID", applicationID);
            }
            if (certificateValidity.HasValue)
            {
                parameters.Add("certificateValidity", certificateValidity);
            }
            if (!string.IsNullOrEmpty(certificateIssuer))
            {
                parameters.Add("certificateIssuer", certificateIssuer);
            }
            if (!string.IsNullOrEmpty(certificateType))
            {
                parameters.Add("certificateType", certificateType);
            }
            if (!string.IsNullOrEmpty(certificateSubject))
            {
                parameters.Add("certificateSubject", certificateSubject);
            }



            return Utils.Database.ExecuteScalar("InvoiceControlInsert", parameters, logger);
        }

        /// <summary>
        /// Mirrors InvoiceControlInsert with the same gating rules, and also identifies the row by
        /// InvoiceControlID.
        /// </summary>
        public int InvoiceControlUpdate(int invoiceControlID, int invoiceID, DateTime? issueDate, int? sendStatusID, string sendStatusName, string receipt, string lastResponse, int? lastResponseCode, string xml, string xmlUrl, int? applicationID, bool useDesktop, DateTime? certificateValidity, string certificateIssuer, string certificateType, string certificateSubject)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // InvoiceControlID names the control row. InvoiceID and InstallID are sent with it to
            // the procedure.
            parameters.Add("InvoiceControlID", invoiceControlID);
            parameters.Add("InvoiceID", invoiceID);
            parameters.Add("useDesktop", useDesktop);

            // As in the insert, a null or empty argument leaves its parameter out of the call.
            // Passing null therefore never sends a null value for that column.
            if (issueDate.HasValue)
            {
                parameters.Add("issueDate", issueDate);
            }
            if (sendStatusID.HasValue)
            {
                parameters.Add("sendStatusID", sendStatusID);
            }
            if (!string.IsNullOrEmpty(sendStatusName))
            {
                parameters.Add("sendStatusName", sendStatusName);
            }
            if (!string.IsNullOrEmpty(receipt))
            {
                parameters.Add("receipt", receipt);
            }
            if (!string.IsNullOrEmpty(lastResponse))
            {
                parameters.Add("lastResponse", lastResponse);
            }
            if (lastResponseCode.HasValue)
            {
                parameters.Add("lastResponseCode", lastResponseCode);
            }
            if (!string.IsNullOrEmpty(xmlUrl))
            {
                parameters.Add("xmlUrl", xmlUrl);
            }
            if (applicationID.HasValue)
            {
                parameters.Add("applicationID", applicationID);
            }
            if (certificateValidity.HasValue)
            {
                parameters.Add("certificateValidity", certificateValidity);
            }
            if (!string.IsNullOrEmpty(certificateIssuer))
            {
                parameters.Add("certificateIssuer", certificateIssuer);
            }
            if (!string.IsNullOrEmpty(certificateType))
            {
                parameters.Add("certificateType", certificateType);
            }
            if (!string.IsNullOrEmpty(certificateSubject))
            {
                parameters.Add("certificateSubject", certificateSubject);
            }

            return Utils.Database.ExecuteScalar("InvoiceControlUpdate", parameters, logger);
        }

        /// <summary>
        /// Reads every value from the model. A null invoiceManifestControl throws
        /// NullReferenceException at the first property access. Parameter names here start with a
        /// capital letter, and Protocol is sent where the invoice control methods send receipt.
        /// </summary>
        public int InvoiceManifestControlInsert(InvoiceManifestControl invoiceManifestControl)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InvoiceManifestID", invoiceManifestControl.InvoiceManifestID);
            parameters.Add("UseDesktop", invoiceManifestControl.UseDesktop);
            // Same rule as the control methods: nullable fields are sent only when they have a
            // value, and strings only when they are not null or empty.
            if (invoiceManifestControl.EventDate.HasValue)
            {
                parameters.Add("EventDate", invoiceManifestControl.EventDate);
            }
            if (!string.IsNullOrEmpty(invoiceManifestControl.LastResponse))
            {
                parameters.Add("LastResponse", invoiceManifestControl.LastResponse);
            }
            if (invoiceManifestControl.LastResponseCode.HasValue)
            {
                parameters.Add("LastResponseCode", invoiceManifestControl.LastResponseCode);
            }
            if (invoiceManifestControl.SendStatusID.HasValue)
            {
                parameters.Add("SendStatusID", invoiceManifestControl.SendStatusID);
            }
            if (!string.IsNullOrEmpty(invoiceManifestControl.XmlUrl))
            {
                parameters.Add("XmlUrl", invoiceManifestControl.XmlUrl);
            }
            // Protocol follows the string rule, so an empty protocol is left out of the call
            // rather than sent as "".
            if (!string.IsNullOrEmpty(invoiceManifestControl.Protocol))
            {
                parameters.Add("Protocol", invoiceManifestControl.Protocol);
            }
            if (invoiceManifestControl.CertificateValidity.HasValue)
            {
                parameters.Add("CertificateValidity", invoiceManifestControl.CertificateValidity);
            }
            if (!string.IsNullOrEmpty(invoiceManifestControl.CertificateIssuer))
            {
                parameters.Add("CertificateIssuer", invoiceManifestControl.CertificateIssuer);
            }
            if (!string.IsNullOrEmpty(invoiceManifestControl.CertificateType))
            {
                parameters.Add("CertificateType", invoiceManifestControl.CertificateType);
            }
            if (!string.IsNullOrEmpty(invoiceManifestControl.CertificateSubject))
            {
                parameters.Add("CertificateSubject", invoiceManifestControl.CertificateSubject);
            }
            // Returns the procedure's scalar unchanged.
            return Utils.Database.ExecuteScalar("InvoiceManifestControlInsert", parameters, logger);
        }

        /// <summary>
        /// Has three outcomes. It returns null when the order has no invoice key row, returns the
        /// invoice when Get finds it, and throws when a key row exists but Get returns null.
        /// </summary>
        public Invoice GetFromModelOriginOrder(InvoiceModelEnum invoiceModel, InvoiceOriginEnum invoiceOrigin, int orderId)
        {
            Invoice invoice = null;

            // The arguments go to OrderInvoiceKeysOnlyList in a different order: origin, order,
            // then model. Only the first row is used, so if several keys match, the rest are
            // ignored.
            OrderInvoiceKeysOnly keysOnly = OrderInvoiceKeysOnlyList(invoiceOrigin, orderId, invoiceModel).FirstOrDefault();
            if (keysOnly != null)
            {
                invoice = Get(keysOnly.InvoiceID);
                // Getting null here means the key points to a missing invoice. The method throws
                // in that case rather than return the same null that means "no invoice for this
                // order".
                if (invoice == null)
                {
                    throw new InvalidOperationException($"Invoice ID {keysOnly.InvoiceID} não encontrada");
                }
            }

            return invoice;
        }
    }
}
