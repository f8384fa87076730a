/*
 * Wraps the Brabedor partner's database calls: each public method packs its arguments into a
 * Dapper DynamicParameters set, runs one named database command through the static Database helper
 * with the injected logger, and maps the rows into model objects. Most methods pass results
 * straight through. GetFocusCompanyDataDetails attaches six further result sets to one header row,
 * BrabedorRightPrice folds rows for 30, 60 and 90 days into one response, and ConsultUser combines
 * a list with a total. The two notification methods share a queue entry keyed by the current
 * install's ClientId, operation type and ticket: one writes it as JSON and the other reads it
 * back.
 */
using Dapper;
using RalsaZo.Common.Models;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.Brabedor.RightPrice;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brabedor;
using RalsaZo.Models.Partners.Brabedor.Focus;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Partners
{
    public class BrabedorDataAccess
    {
        /// <summary>
        /// Only its ClientId is read, as the InstallID of the notification queue methods; every
        /// other method takes its install ID from the caller.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BrabedorDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<BrabedorTransaction> GetTransactionData(DateTime targetDate)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            // The parameter is named TargetDay, not after the C# argument, and the full DateTime,
            // time part included, is passed.
            sqlParams.Add("TargetDay", targetDate);

            return Database.Query<BrabedorTransaction>("BrabedorTransactionDataGet", sqlParams, logger);
        }

        public void BrabedorCreateInstall(int installID, string name, string email, string zipCode,
            string address, string number, string complement,
            string quarter, string city, string state, string company, string companyAlternativeName,
            string domain, string phone, string token, string cnpj, string cpf)
        {
            // All seventeen arguments go through unchanged under the same names; nothing is
            // validated or trimmed before the call.
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("installID", installID);
            sqlParams.Add("name", name);
            sqlParams.Add("email", email);
            sqlParams.Add("zipCode", zipCode);
            sqlParams.Add("address", address);
            sqlParams.Add("number", number);
            sqlParams.Add("complement", complement);
            sqlParams.Add("quarter", quarter);
            sqlParams.Add("city", city);
            sqlParams.Add("state", state);
            sqlParams.Add("company", company);
            sqlParams.Add("companyAlternativeName", companyAlternativeName);
            sqlParams.Add("domain", domain);
            sqlParams.Add("phone", phone);
            sqlParams.Add("token", token);
            sqlParams.Add("cnpj", cnpj);
            sqlParams.Add("cpf", cpf);

            Database.Execute("BrabedorCreateInstall", sqlParams, logger, 180);
        }

        public CompanyData GetFocusCompanyData(string cnpj, DateTime? startDate = null)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("cnpj", cnpj);
            // StartDate is added only when supplied, so a null startDate sends no StartDate
            // parameter at all rather than a null value.
            if (startDate.HasValue)
            {
                sqlParams.Add("StartDate", startDate.Value);
            }

            return Database.QueryFirstOrDefault<CompanyData>("BrabedorFocusCompanyDataGet", sqlParams, logger, CommandType.StoredProcedure);
        }

        public CompanyDataDetails GetFocusCompanyDataDetails(string cnpj, DateTime? startDate = null)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("cnpj", cnpj);
            if (startDate.HasValue)
            {
                sqlParams.Add("StartDate", startDate.Value);
            }

            // The generic arguments fix the order of result sets: the command must return the
            // CompanyDataDetails rows first, then CompanyDataInstall, CompanyDataItem,
            // CompanyDataService, CompanyDataClientType, CompanyDataTransactionalItem and
            // CompanyDataAdmin, or the Result1 to Result7 mapping below will not line up.
            var result = Database.QueryMultiple<CompanyDataDetails, CompanyDataInstall, CompanyDataItem, CompanyDataService, CompanyDataClientType, CompanyDataTransactionalItem, CompanyDataAdmin>
                ("BrabedorFocusCompanyDataDetailsGet", sqlParams, logger, 180);


            // Only the first row of the first set is used; if it is empty, null is returned.
            var companyData = result.Result1.FirstOrDefault();
            if (companyData == null)
            {
                return null;
            }
            // Each remaining set is attached whole to the single header object, and any extra
            // header rows are dropped.
            companyData.CompanyDataInstall = result.Result2;
            companyData.CompanyDataItem = result.Result3;
            companyData.CompanyDataService = result.Result4;
            companyData.CompanyDataClientType = result.Result5;
            companyData.CompanyDataTransactionalItem = result.Result6;
            companyData.CompanyDataAdmin = result.Result7;

            return companyData;
        }

        public PagedList<CompanyDataGPL> GetFocusPagedData(DateTime? startDate = null, int page = 1, int pageSize = 100)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            if (startDate.HasValue)
            {
                sqlParams.Add("StartDate", startDate.Value);
            }
            // Page and PageSize are sent to the command and also handed to QueryPagedList itself;
            // the defaults are page 1 and pageSize 100.
            sqlParams.Add("Page", page);
            sqlParams.Add("PageSize", pageSize);

            return Database.QueryPagedList<CompanyDataGPL>("BrabedorFocusDataPagedList", page, pageSize, sqlParams, logger, 180);
        }

        public List<DomainInfoAll> InstallListByDocument(int personID, int documentTypeID, string cnpj, InstallSources installSource)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("PersonID", personID);
            sqlParams.Add("DocumentTypeID", documentTypeID);
            // The cnpj argument is sent under the name Document alongside DocumentTypeID, and
            // installSource is sent as its integer enum value.
            sqlParams.Add("Document", cnpj);
            sqlParams.Add("InstallSource", (int)installSource);

            return Database.Query<DomainInfoAll>("InstallListByDocument", sqlParams, logger);
        }

        public string GetDomainByInstallID(int installID)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("InstallID", installID);

            return Database.QueryFirstOrDefault<string>("GetDomainByInstallID", sqlParams, logger, CommandType.StoredProcedure);
        }

        public void UpdateNotificationInfoBrabedor(BrabedorNotificationInfo brabedorNotificationInfo, QueueOperationTypes operationType, string operationTicket)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            // The queue entry is addressed by the current install's ClientId plus operation type
            // and ticket; the ticket is not checked here.
            sqlParams.Add("InstallID", installAttributes.ClientId);
            sqlParams.Add("OperationTypeID", (int)operationType);
            sqlParams.Add("OperationTicket", operationTicket);
            // The whole notification object is stored as one serialized string in CustomJson, so
            // GetNotificationInfoBrabedor must deserialize it into the same type.
            string serializeObj = JsonHelper.Serialize(brabedorNotificationInfo);
            sqlParams.Add("CustomJson", serializeObj);

            Database.ExecuteScalar("UpdateQueueCustomJson", sqlParams, logger);
        }

        public BrabedorNotificationInfo GetNotificationInfoBrabedor(QueueOperationTypes operationType, string operationTicket)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("InstallID", installAttributes.ClientId);
            sqlParams.Add("OperationTypeID", (int)operationType);
            sqlParams.Add("OperationTicket", operationTicket);

            // The same install, operation type and ticket written by UpdateNotificationInfoBrabedor
            // must be passed here to read the entry back.
            var queueJson = Database.QueryFirstOrDefault<string>("GetNotificationQueue", sqlParams, logger, CommandType.StoredProcedure);
            // Only the JSON column of the queue entry is used; it is turned into a new
            // BrabedorNotificationInfo object.
            BrabedorNotificationInfo notificationInfo = JsonHelper.Deserialize<BrabedorNotificationInfo>(queueJson);

            return notificationInfo;
        }

        public BrabedorRightPriceResponse BrabedorRightPrice(string EAN, string UF)
        {

            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("EAN", EAN);
            sqlParams.Add("UF", UF);

            var listRightPrice = Database.Query<BrabedorRightPriceData>("BrabedorRightPrice", sqlParams, logger);
            // A null or empty result means no price data, and the method returns null instead of
            // an empty response.
            if (listRightPrice == null || !listRightPrice.Any())
            {
                return null;
            }

            // Descriptive fields are taken from the first row only; differing values in later rows
            // are ignored.
            var data = listRightPrice.FirstOrDefault();
            var result = new BrabedorRightPriceResponse
            {
                EAN = EAN,
                UF = UF,
                Name = data.Name,
                NCM = data.NCM,
                Group = data.Group,
                Category = data.Category,
                Subcategory = data.Subcategory,
                Image = data.Image
            };

            // Each period takes the first row whose Days matches, and a missing period leaves its
            // three fields at their defaults. Example: rows for Days 30 and 90 fill the 30 and 90
            // fields and leave MaxValue60, AvgValue60 and MinValue60 unset. A row with Days 45 is
            // ignored.
            var r30 = listRightPrice.Where(x => x.Days == 30).FirstOrDefault();
            if (r30 != null)
            {
                result.MaxValue30 = r30.MaxValue;
                result.AvgValue30 = r30.AvgValue;
                result.MinValue30 = r30.MinValue;
            }

            var r60 = listRightPrice.Where(x => x.Days == 60).FirstOrDefault();
            if (r60 != null)
            {
                result.MaxValue60 = r60.MaxValue;
                result.AvgValue60 = r60.AvgValue;
                result.MinValue60 = r60.MinValue;
            }

            var r90 = listRightPrice.Where(x => x.Days == 90).FirstOrDefault();
            if (r90 != null)
            {
                result.MaxValue90 = r90.MaxValue;
                result.AvgValue90 = r90.AvgValue;
                result.MinValue90 = r90.MinValue;
            }

            return result;
        }

        public ClientInstallInfo ConsultUser(int installID, string cnpj, string cpf, DateTime startDate, DateTime endDate)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            sqlParams.Add("InstallID", installID);
            sqlParams.Add("cnpj", cnpj);
            sqlParams.Add("cpf", cpf);
            sqlParams.Add("startDate", startDate);
            sqlParams.Add("endDate", endDate);

            // The command must return the ClientNFInfo rows first and a decimal set second.
            var result = Database.QueryMultiple<ClientNFInfo, decimal>("ClientInstallInfoGet", sqlParams, logger, 180);

            var clientInstallInfo = new ClientInstallInfo();
            clientInstallInfo.ClientNFInfoList = result.Result1.ToList();
            // If the second set is empty, FirstOrDefault gives 0 for the decimal total, so a
            // missing total and a real zero total look the same.
            clientInstallInfo.TotalValue = result.Result2.FirstOrDefault();

            return clientInstallInfo;
        }
    }
}
