/*
 * Handles point-of-sale sync for one client install. Sync stores the JSON that the POS sends in S3
 * under a new queue ID, unless it already has a URL, then enqueues that ID and returns it as an
 * operation ticket. ProcessSyncQueue later downloads that JSON, saves it through SaveSyncData,
 * builds the reply through GetSyncData and FillSyncData, and uploads the serialized reply to S3.
 * SyncResult polls the queue by ticket and reports whether the job is waiting, timed out or
 * finished, with the response URL. PartialSync builds a reply straight away, without the queue and
 * without saving anything. Every path uses installAttributes for the client ID, which keys S3 and
 * the queue, and for the server clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using RalsaZo.Business.Partners;
using System.Diagnostics;
using RalsaZo.Library;
using RalsaZo.Utils;
using RalsaZo.Business.Queue;
using RalsaZo.Models.Queue;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Pos;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Person;
using RalsaZo.Models.Person;
using RalsaZo.Extensions;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using System.Threading;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Catalog;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Fiscal;
using Item = RalsaZo.Models.Sync.Item;
using PaymentType = RalsaZo.Models.Sync.PaymentType;
using PaymentCondition = RalsaZo.Models.Sync.PaymentCondition;
using User = RalsaZo.Models.Sync.User;
using Company = RalsaZo.Models.Person.Company;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;


namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// Passed to every data-access, queue and business object created here, so all reads and
        /// writes target the same client install; ClientId also forms part of every S3 key and
        /// queue entry.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        private readonly ApplicationEnvironmentEnum environment;

        private List<Item> cachedItemList = null;
        private List<DeliveryAppsMinimalItem> cachedDeliveryAppsItemList = null;
        private List<PaymentType> cachedPaymentTypeList = null;
        private List<PaymentCondition> cachedPaymentConditionList = null;
        private List<RalsaZo.Models.Sync.TaxNCM> cachedTaxNcmCodeList = null;
        private List<RalsaZo.Models.Sync.CEST> cachedCESTCodeList = null;
        private List<TaxIBPT> cachedTaxIBPTList = null;
        private List<User> cachedUserList = null;
        private List<ItemUnit> cachedItemUnitList = null;
        private List<Seller> cachedSellerList = null;
        private List<FinancialManagementAccount> cachedFinancialManagementAccountList = null;

        private PartnersBusiness partnersBusiness = null;
        private const string DEFAULT_NAME = "ao consumidor";
        private int scannTechCompanyID = 0;

        /// <summary>
        /// Both dependencies are stored unchanged and shared with the PartnersBusiness built here
        /// and with every helper the methods create.
        /// </summary>
        public SyncBusiness(InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.environment = RalsaZo.Utils.Application.GetEnvironment(null);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }


        #region Metodos publicos

        /// <summary>
        /// Returns fresh data to the POS synchronously; nothing the POS sent is saved. An unknown
        /// PDV throws, but JSON and build errors are logged and returned as success=false, so
        /// callers must check success rather than rely on exceptions.
        /// </summary>
        public PartialSyncResponse PartialSync(SyncRequest request)
        {
            PosDataAccess posDataAccess = new PosDataAccess(this.installAttributes, this.logger);
            RalsaZo.Models.Pos.Pos possibleMachine = posDataAccess.Get(request.PdvID);
            if (possibleMachine == null)
                throw new InvalidOperationException(string.Format("PDV ID={0} não encontrado", request.PdvID));

            // Taken before the reply is built and passed to GetSyncData as the current sync
            // moment, so records changed while building fall after it.
            DateTime serverDateTime = installAttributes.GetNow();

            PartialSyncResponse response = new PartialSyncResponse();
            string partialSyncRequestJson = request.SyncData;
            SyncData requestSyncData = null;

            try
            {
                requestSyncData = JsonHelper.DeserializeSync<SyncData>(partialSyncRequestJson);
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao converter o JSON do request em um objeto do tipo Models.PdvSync.SyncData -- {0}", ex.Message);
                logger.WriteError(ex, errorMsg, partialSyncRequestJson, System.Reflection.MethodInfo.GetCurrentMethod(), null);
                response.success = false;
                response.errorMessage = errorMsg;
                return response;
            }

            // The POS ID, content type and last sync date from the request envelope overwrite
            // whatever the JSON body held, so FillSyncData filters by the envelope values.
            requestSyncData.id_pdv = request.PdvID;
            requestSyncData.RequestSyncContentType = request.RequestSyncContentType;
            requestSyncData.RequestServerSyncDate = request.RequestServerSyncDate.ToDateTimeNullable();
            // A platform of 0 is treated as platform 1, the same default FillSyncData's parameter
            // has; ProcessSyncQueue applies the same rule.
            if (requestSyncData.Plataform == 0)
                requestSyncData.Plataform = 1;

            string retPartialSyncJson = null;
            try
            {
                ResultSyncStepGet ret = GetSyncData(requestSyncData, serverDateTime);
                SyncData retSyncData = ret.SyncData;
                retPartialSyncJson = RalsaZo.Utils.JsonHelper.Serialize(retSyncData);
                response.SyncData = retPartialSyncJson;
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao obter os dados para enviar para o PDV -- {0}", ex.Message);
                logger.WriteError(ex, errorMsg, partialSyncRequestJson, System.Reflection.MethodInfo.GetCurrentMethod(), null);
                response.success = false;
                response.errorMessage = errorMsg;
                return response;
            }

            response.success = true;
            response.message = "OK";
            return response;
        }

        /// <summary>
        /// Only stores and enqueues; the actual save and reply are produced later by
        /// ProcessSyncQueue. Any failure, including an unknown PDV, is logged and rethrown as
        /// InvalidOperationException wrapping the original.
        /// </summary>
        public SyncResponse Sync(SyncRequest request)
        {
            try
            {
                #region Validações iniciais
                PosDataAccess posDataAccess = new PosDataAccess(this.installAttributes, this.logger);
                RalsaZo.Models.Pos.Pos pos = posDataAccess.Get(request.PdvID);
                if (pos == null)
                    throw new InvalidOperationException(string.Format("PDV ID={0} não encontrado", request.PdvID));
                #endregion

                #region Pega os dados do SyncRequest e Prepara os dados para gravação
                string posPostJson = request.SyncData;

                string finalQueueID;
                if (!string.IsNullOrEmpty(request.SyncRequestUrl))
                {
                    // The last path segment of an existing URL becomes the queue ID, e.g.
                    // "a/b/abc123" gives "abc123", so that ProcessSyncQueue can download the same
                    // object by this ID.
                    finalQueueID = request.SyncRequestUrl.Split('/').Last();
                }
                else
                {
                    // New ID format is the local time as yyyyMMdd_HHmmss, then the client ID, then
                    // a 32-digit GUID without hyphens; the upload below stores the JSON under this
                    // ID in the waiting-process place that ProcessSyncQueue reads from.
                    finalQueueID = string.Format("{0}_{1}_{2}", DateTime.Now.ToString("yyyyMMdd_HHmmss"), this.installAttributes.ClientId, Guid.NewGuid().ToString().Replace("-", ""));
                    request.SyncRequestUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.PosSyncRequestWaitingProcess, this.installAttributes.ClientId, finalQueueID, posPostJson, null);
                }
                #endregion

                #region Coloca o Request na fila de processsamento
                // Enqueueing comes after the upload, so if the upload throws, no queue entry is
                // created for JSON that was never stored.
                QueueBusiness queueBusiness = new QueueBusiness(this.installAttributes, logger);
                queueBusiness.Enqueue(finalQueueID, QueueOperationTypes.Sync, this.installAttributes.ClientId, request.SyncRequestUrl);
                #endregion

                #region Retorna a resposta
                return new SyncResponse() { success = true, message = string.Format("Sincronização incluida na fila de processamento... OperationTicket: {0}", finalQueueID), OperationTicket = finalQueueID };
                #endregion
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, string.Format("Erro na sincronização -- {0}", ex.Message), null, System.Reflection.MethodInfo.GetCurrentMethod(), null);
                throw new InvalidOperationException(string.Format("Erro na sincronização -- {0}", ex.Message), ex);
            }

        }

        /// <summary>
        /// Maps the queue status to a polling answer: status 1 can time out, statuses 3 and 4
        /// finish the operation, and any other status is reported as still running. A missing or
        /// unknown ticket throws.
        /// </summary>
        public SyncResultResponse SyncResult(SyncResultRequest request)
        {
            if (string.IsNullOrEmpty(request.OperationTicket))
                throw new InvalidOperationException("OperationTicket inválido");

            QueueBusiness queueBusiness = new QueueBusiness(this.installAttributes, this.logger);
            RalsaZo.Models.RalsaZoQueue.Queue queue = queueBusiness.GetResult(request.OperationTicket, QueueOperationTypes.Sync, true);
            if (queue == null)
                throw new InvalidOperationException("OperationTicket inválido");

            /// Caso seja finalidade de teste, e a queue ainda esteja sem processar... ele pedir o resultado do ticket
            /// é sinal que o node está parado... logo ele irá processar direto
            if ((queueBusiness.IsTestMode() && queue.QueueStatusId == 1) || (Debugger.IsAttached))
            {
                // Runs the job inline, then reads the queue again so the answer below reflects the
                // state after processing. With a debugger attached this happens whatever the
                // status, so an already finished job is processed again.
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                ProcessSyncQueue(queue.QueueId, cancellationTokenSource);
                queue = queueBusiness.GetResult(request.OperationTicket, QueueOperationTypes.Sync, true);
            }

            SyncResultResponse response = new SyncResultResponse();
            response.OperationTicket = request.OperationTicket;

            if (queue.QueueStatusId == 1)
            {
                // Measured from the queue's RequestDate to the server clock. A job still in status
                // 1 after more than 6 minutes is reported as done and failed with an empty URL; at
                // 5 minutes it falls through to the still-waiting answer.
                TimeSpan timeElapsed = installAttributes.GetNow() - queue.RequestDate;

                if (timeElapsed.TotalMinutes > 6)
                {
                    response.success = false;
                    response.OperationDone = true;
                    response.errorMessage = "Sincronia excedeu o tempo limite. Tente novamente.";
                    response.SyncResponseUrl = string.Empty;

                    return response;
                }
            }

            // Both statuses end the operation; the queue's IsSuccess decides whether
            // ResponseMessage goes to message or errorMessage, and the response URL is returned
            // either way.
            if (queue.QueueStatusId == 3 || queue.QueueStatusId == 4)
            {
                response.OperationDone = true;
                if (queue.IsSuccess)
                {
                    response.success = true;
                    response.OperationDone = true;
                    response.message = queue.ResponseMessage;
                    response.SyncResponseUrl = queue.ResponseUrl;
                }
                else
                {
                    response.success = false;
                    response.OperationDone = true;
                    response.errorMessage = queue.ResponseMessage;
                    response.SyncResponseUrl = queue.ResponseUrl;
                }
            }
            else
            {
                // Covers status 1 within the time limit and any unlisted status; success=true with
                // OperationDone=false tells the caller to keep polling.
                response.success = true;
                response.OperationDone = false;
                response.message = "Aguarde, sincronização ainda não foi finalizada";
            }

            return response;

        }

        /// <summary>
        /// Downloads the request JSON that Sync stored under this queue ID, then delegates to the
        /// string overload. A download failure does not throw; it returns a failure that asks the
        /// POS to sync again.
        /// </summary>
        public QueueProcessResponse ProcessSyncQueue(string queueID, CancellationTokenSource cancellationToken, string sourceName = "WebApi")
        {
            QueueProcessResponse queueProcessResponse = new QueueProcessResponse();

            string syncRequestJson = null;
            try
            {
                syncRequestJson = AmazonHelper.DownloadText(AmazonHelper.S3Places.PosSyncRequestWaitingProcess, this.installAttributes.ClientId, queueID, this.logger);
            }
            catch (Exception ex)
            {
                string mensagemErro = string.Format("Erro ao baixar o JSON do request do Amazon S3 -- {0} -- {1}", sourceName, ex.Message);
                this.logger.WriteError(ex, mensagemErro, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = "Por favor, faça a sincronia novamente. Os dados não foram enviados corretamente para o servidor";
                return queueProcessResponse;
            }

            queueProcessResponse = ProcessSyncQueue(queueID, syncRequestJson, sourceName);

            return queueProcessResponse;
        }

        /// <summary>
        /// Reruns a stored request under a new ID, "teste_" plus a yyyyMMddHHmmss timestamp, so the
        /// reply is uploaded under a new key and the original response stays in place. The POS data
        /// is passed to SaveSyncData again.
        /// </summary>
        public QueueProcessResponse ProcessSyncQueueAgain(string queueID)
        {
            QueueProcessResponse queueProcessResponse = new QueueProcessResponse();

            string syncRequestJson = null;
            try
            {
                syncRequestJson = AmazonHelper.DownloadText(AmazonHelper.S3Places.PosSyncRequestWaitingProcess, this.installAttributes.ClientId, queueID, null);
            }
            catch (Exception ex)
            {
                string mensagemErro = string.Format("Erro ao baixar o JSON do request do Amazon S3 -- {0}", ex.Message);
                this.logger.WriteError(ex, mensagemErro, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = mensagemErro;
                return queueProcessResponse;
            }

            string queueIDNew = string.Format("teste_{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));
            queueProcessResponse = ProcessSyncQueue(queueIDNew, syncRequestJson);

            return queueProcessResponse;
        }

        /// <summary>
        /// Core pipeline: deserialize, default the platform, save the POS data, build the reply,
        /// serialize it and upload it. Each stage catches its own exception, logs it with the queue
        /// ID and sourceName, and returns IsSuccess=false with that stage's message, so later
        /// stages run only when earlier ones succeed.
        /// </summary>
        public QueueProcessResponse ProcessSyncQueue(string queueID, string requestJson, string sourceName = "WebApi")
        {
            QueueProcessResponse queueProcessResponse = new QueueProcessResponse();
            // Captured before SaveSyncData runs and passed to GetSyncData as the current sync
            // moment, so the reply's sync date is the start of processing.
            DateTime serverSyncDate = this.installAttributes.GetNow();
            SyncData posSyncData = null;

            try
            {
                posSyncData = JsonHelper.DeserializeSync<SyncData>(requestJson);
                // A null result is turned into an exception so that it takes the same logged
                // failure path as malformed JSON.
                if (posSyncData == null)
                    throw new InvalidOperationException("Deserialize requestJson resultou em SyncData=null");
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao converter o JSON do request em um objeto do tipo Models.PdvSync.SyncData -- {0} -- {1}", sourceName, ex.Message);
                this.logger.WriteError(ex, errorMsg, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = errorMsg;
                return queueProcessResponse;
            }

            if (posSyncData.Plataform == 0)
                posSyncData.Plataform = 1;

            ResultSyncStepSave retSaveData;

            try
            {
                // Saving comes before the reply is built, so the reply is read after the data the
                // POS just sent has been written.
                retSaveData = SaveSyncData(this.installAttributes, posSyncData);
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao gravar os cupons com os dados recebidos na sincronização -- {0} -- {1}", sourceName, ex.Message);
                this.logger.WriteError(ex, errorMsg, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = errorMsg;
                return queueProcessResponse;
            }

            ResultSyncStepGet retSyncData;
            SyncData retSyncDataToSaveIntoJSON;
            try
            {
                retSyncData = GetSyncData(posSyncData, serverSyncDate);
                retSyncDataToSaveIntoJSON = retSyncData.SyncData;
            }
            catch (Exception ex)
            {
                // The same GUID goes into the log entry and into the message returned to the POS,
                // so a reported error can be matched to its log.
                string errorID = Guid.NewGuid().ToString();
                string errorMsg = string.Format("Erro ao obter os dados para enviar para o PDV. Error Code:{0} -- {1} -- {2}", errorID, sourceName, ex.Message);
                this.logger.WriteError(ex, string.Format("{0} -- {1}", errorMsg, ex.Message), string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = errorMsg;
                return queueProcessResponse;
            }

            string retPosPostJson;
            try
            {
                retPosPostJson = RalsaZo.Utils.JsonHelper.Serialize(retSyncDataToSaveIntoJSON);
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao converter a resposta em json -- {0} -- {1}", sourceName, ex.Message);
                this.logger.WriteError(ex, errorMsg, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = errorMsg;
                return queueProcessResponse;
            }

            string retPosPostJsonFilePath;
            try
            {
                // The main reply is stored under the queue ID. The per-property uploads share this
                // try block, so if one of them fails the whole job is reported as failed even
                // though the main JSON was already uploaded.
                retPosPostJsonFilePath = AmazonHelper.UploadText(AmazonHelper.S3Places.PosSyncResponse, this.installAttributes.ClientId, queueID, retPosPostJson, this.logger);
                GenerateResponseUrlForProperties(queueID, retSyncDataToSaveIntoJSON);
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Erro ao gravar o json da resposta no S3 -- {0} -- {1}", sourceName, ex.Message);
                this.logger.WriteError(ex, errorMsg, string.Format("QueueID={0}", queueID), System.Reflection.MethodInfo.GetCurrentMethod());
                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseMessage = errorMsg;
                return queueProcessResponse;
            }

            // On success, ResponseUrl points to the main reply, and the message joins sourceName
            // with the extra info reported by the save step and the build step.
            queueProcessResponse.ResponseUrl = retPosPostJsonFilePath;
            queueProcessResponse.IsSuccess = true;
            queueProcessResponse.ResponseMessage = string.Format("Processamento OK! -- {0} -- {1} {2}", sourceName, retSaveData.GetAdditionalInfo(), retSyncData.GetAdditionalInfo());

            return queueProcessResponse;
        }

        #endregion //Metodos publicos

        #region Métodos privados

        /// <summary>
        /// Each property of the reply that carries EndpointAttribute is serialized and uploaded on
        /// its own under "{queueID}/{property name}"; for queue "q1" and a property P the key is
        /// "q1/P". Upload errors are not caught here and reach ProcessSyncQueue's handler.
        /// </summary>
        private void GenerateResponseUrlForProperties(string queueID, SyncData retSyncData)
        {
            var serializedProperties = new RalsaZo.Utils.SerializeProperties<SyncData>(retSyncData);
            foreach (var item in serializedProperties.SerializePropertyWithCustomAttribute(new Models.Attributes.EndpointAttribute()))
            {
                var resultFileName = $"{queueID}/{item.Name}";

                AmazonHelper.UploadText(AmazonHelper.S3Places.PosSyncResponse, this.installAttributes.ClientId, resultFileName, item.ValueSerialized, null);
            }
        }

        /// <summary>
        /// Builds the reply from the request's POS ID, content type, last sync date and platform,
        /// then records the request and response content types as enums next to the last sync date.
        /// The response type is 0 for a header-only request and 2 otherwise, as set in
        /// FillSyncData.
        /// </summary>
        internal ResultSyncStepGet GetSyncData(SyncData syncDataRequest, DateTime currentServerSyncDate)
        {
            SyncData syncData = this.FillSyncData(syncDataRequest.id_pdv, syncDataRequest.RequestSyncContentType, syncDataRequest.RequestServerSyncDate, currentServerSyncDate, syncDataRequest.Plataform);
            ResultSyncStepGet resultSyncStepGet = new ResultSyncStepGet()
            {
                SyncData = syncData,
                RequestSyncContentType = (SyncContentTypesEnum)syncDataRequest.RequestSyncContentType,
                LastSyncDate = syncDataRequest.RequestServerSyncDate,
                ResponseSyncContentType = (SyncContentTypesEnum)syncData.ResponseSyncContentType
            };

            return resultSyncStepGet;
        }

        /// <summary>
        /// Serializes the company block built by GetSyncCompany to JSON with the same helper used
        /// for full replies.
        /// </summary>
        internal string GetSyncCompanyJson(Company company, DateTime serverSyncDate, bool useFiscalDocument, RalsaZo.Models.Pos.Pos pos)
        {
            return RalsaZo.Utils.JsonHelper.Serialize(this.GetSyncCompany(company, serverSyncDate, useFiscalDocument, pos));
        }

        /// <summary>
        /// Builds the reply for one POS. An unknown POS throws. Content type 0 returns only the POS
        /// type, key control and platform. Any other type needs the company record, and also needs
        /// a billing address when NFC-e or CF-e is enabled (UseNfce or UseCfe equals 1).
        /// </summary>
        private SyncData FillSyncData(int posID, int syncContentType, DateTime? lastSync, DateTime serverSyncDate, int plataformId = 1)
        {
            SyncData syncData = new SyncData();
            syncData.id_pdv = posID;
            syncData.RequestSyncContentType = syncContentType;
            syncData.Plataform = plataformId;

            PosDataAccess posDataAccess = new PosDataAccess(this.installAttributes, this.logger);
            RalsaZo.Models.Pos.Pos pos = posDataAccess.Get(posID);
            if (pos == null)
                throw new InvalidOperationException(string.Format("PDV ID={0} não encontrado", posID));

            syncData.PosTypeID = pos.PosTypeID;
            syncData.PosKeyControl = pos.KeyControl;

            // Resolved before the header-only early return; the result is later passed to the
            // payment-type and payment-condition steps.
            RalsaZo.Models.Sync.Plataform plataform = CheckPlataform(syncData.Plataform);

            if (syncContentType == 0)
            {
                syncData.ResponseSyncContentType = 0;
                return syncData;
            }

            Company company = new CompanyDataAccess(this.installAttributes, this.logger).GetFull();
            if (company == null)
                throw new InvalidOperationException(string.Format("Registro da company não encontrado -- id_omega={0}", this.installAttributes.ClientId));

            bool useFiscalDocument = company.UseNfce == 1 || company.UseCfe == 1;
            if (company.BillingAddress == null && useFiscalDocument)
                throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações da empresa.");

            FillSyncDataCompanies(ref syncData, company, serverSyncDate, useFiscalDocument, pos);
            FillSyncDataCompanyAddresses(ref syncData, company, useFiscalDocument);

            // Content type 2 clears lastSync, and so does a date older than a fixed cutoff, so
            // each fill step below receives null instead of a date; type 1 with a recent date
            // keeps that date.
            if (syncContentType == 2)
                lastSync = null;

            if (lastSync.HasValue && lastSync.Value < new DateTime(2015, 5, 26, 23, 59, 59))
                lastSync = null;

            FillSyncDataTransactionNaturesAndCfops(ref syncData, lastSync);
            FillSyncDataTaxCalculations(ref syncData, lastSync);
            FillSyncDataUsers(ref syncData, lastSync, syncData.PosKeyControl);
            FillSyncDataClients(ref syncData, lastSync);
            FillSyncDataClientAddresses(ref syncData, lastSync);
            FillSyncDataSellers(ref syncData, lastSync);
            FillSyncDataDeliverymanList(ref syncData, lastSync);
            FillSyncDataBarTabChangeReasonList(ref syncData, lastSync);
            FillSyncDataItemCategories(ref syncData, lastSync);
            FillSyncDataItemCategoryNotes(ref syncData, lastSync);
            // Items are the only step that also receives the fiscal flag and the POS's stock
            // location.
            FillSyncDataItems(ref syncData, lastSync, useFiscalDocument, pos.StockLocationID);
            FillSyncDataDeliveryAppsItems(ref syncData, lastSync);
            FillSyncDataTags(ref syncData, lastSync);
            FillSyncDataItemTags(ref syncData, lastSync);
            FillSyncDataAdditionalItemTags(ref syncData, lastSync);
            FillSyncDataCombinedItemTags(ref syncData, lastSync);
            FillSyncDataComboItems(ref syncData, lastSync);
            FillSyncDataComboItemTags(ref syncData, lastSync);
            FillSyncDataButtonGroups(ref syncData, lastSync);
            FillSyncDataButtonGroupPrinters(ref syncData, lastSync);
            FillSyncDataButtonItemComboPrinters(ref syncData, lastSync);
            FillSyncDataButtonComboItemPrinters(ref syncData, lastSync);
            FillSyncDataPromotions(ref syncData, lastSync);
            FillSyncDataButtonsAndButtonItems(ref syncData, lastSync);
            FillSyncDataGrids(ref syncData, lastSync);
            FillSyncDataFragmentations(ref syncData, lastSync);
            FillSyncDataBarTabs(ref syncData, lastSync);
            FillSyncDataBarTabPrinters(ref syncData, lastSync);
            FillSyncDataOperationTypes(ref syncData, lastSync);
            FillSyncDataPaymentTypes(ref syncData, lastSync, plataform);
            FillSyncDataPaymentConditions(ref syncData, lastSync, plataform);
            FillSyncDataDeliveryTypes(ref syncData, lastSync);
            FillSyncDataConsumptionPrinters(ref syncData, lastSync);
            FillSyncDataPriceList(ref syncData, lastSync);
            FillSyncDataPriceListItem(ref syncData, lastSync);
            FillSyncDataClientTypeList(ref syncData, lastSync);

            // The country, state and city collections are set to empty lists here rather than left
            // null; nothing in this method adds to them.
            syncData.CountriesIdsList = new List<long>();
            syncData.Countries = new List<RalsaZo.Models.Sync.Country>();
            syncData.StatesIdsList = new List<long>();
            syncData.States = new List<RalsaZo.Models.Sync.State>();
            syncData.CitiesIdsList = new List<long>();
            syncData.Cities = new List<RalsaZo.Models.Sync.City>();

            FillSyncDataTaxNCMCodes(ref syncData, lastSync, useFiscalDocument);
            FillSyncDataCESTCodes(ref syncData, lastSync, useFiscalDocument);

            // Needs the billing address's state. Without a billing address this is skipped, which
            // can only happen when no fiscal document is used, because that case threw earlier.
            if (company.BillingAddress != null)
                FillSyncDataTaxIBPT(syncData, company.BillingAddress.State, lastSync, useFiscalDocument);

            // Set to 2 for every request past the header-only case, whether lastSync was kept or
            // cleared.
            syncData.ResponseSyncContentType = 2;
            return syncData;
        }

        #endregion //Métodos privados

    }
}
