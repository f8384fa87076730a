/*
 * Connects store orders to an external receivables-based payment gateway through marvinApi, and
 * records each gateway response as a partner transaction. A purchase runs these steps in order,
 * sharing one access token: authentication, opt-in of the company, a recurrence contract, then the
 * installment transactions. The open recurrence contract of an order is stored as a partner
 * transaction keyed by the order ID, so later calls can find it, reuse it or mark it cancelled.
 * Payment-updated notifications map gateway statuses onto transaction and order statuses.
 * Cancellation cancels open payments, refunds qualifying paid ones and cancels the recurrence,
 * while availability windows, balance lookup and batch creation of due payments make up the rest.
 */
using RalsaZo.Business.Partners.Marvin;
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Marvin;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Financial;
using System.Text;
using System.Diagnostics;
using RalsaZo.Library.Models;
using System.Net.Mail;
using RalsaZo.Models.Person;
using RalsaZo.Models;

namespace RalsaZo.Business.Partners.PaymentGateway
{
    using Configuration = RalsaZo.Library.Configuration;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    /// <summary>
    /// Instance state is shared by all methods: _installAttributes chooses the install whose data
    /// is read and written, and ProcessPaymentUpdated can replace it, so later calls on the same
    /// instance act on the replaced install.
    /// </summary>
    public class MarvinBusiness
    {
        /// <summary>
        /// Returned as the failure message whenever the company record has no CNPJ, which is
        /// checked before the company CNPJ is sent to the gateway.
        /// </summary>
        const string missingCNPJ = "O cadastro da empresa não tem CNPJ.";

        private InstallAttributes _installAttributes;
        private ILogger _logger;
        MarvinApiClient marvinApi;
        PartnersBusiness partnersBusiness;

        /// <summary>
        /// Public so callers can recognise the refusal from CancelUpStoreTransacion, which appends
        /// the next available moment in dd/MM/yyyy HH:mm when one is known.
        /// </summary>
        public static readonly string MarvinNotAvailable = "Marvin não está disponível para fazer a devolução.";

        /// <summary>
        /// Builds one API client and one PartnersBusiness bound to the given install; both live as
        /// long as this instance, while data-access objects are created per call.
        /// </summary>
        public MarvinBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this._installAttributes = installAttributes;
            this._logger = logger;
            marvinApi = new MarvinApiClient(_logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        public ServiceResult<UpStoreTransactionResult> CreateUpStoreTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation, string accessToken = null)
        {
            try
            {
                // Only ExtendedDueDateDays of the global configuration is used here, to push the
                // first payment date forward.
                var marvinGlobalConfig = partnersBusiness.PartnerConfigGetEx<MarvinGlobalConfiguration>(PartnersEnum.Marvin);
                //ralsazoCNPJ
                string ralsazoCNPJ = Configuration.GetString("xCNPJ", null, true);
                // The company CNPJ is required; the gateway receives its digits-only form from
                // GetNumericCharacters.
                Company company = new CompanyBusiness(_installAttributes, _logger).Get(false);
                if (string.IsNullOrWhiteSpace(company.CNPJ))
                    return ServiceResult<UpStoreTransactionResult>.BuildFail(missingCNPJ);
                string companyCNPJ = company.CNPJ.GetNumericCharacters();

                // Contract length in months is the largest quantity found across the order items
                // and their products, and at least 1.
                int orderMaxPeriod = getMaxPeriod(order);
                DateTime firstPaymentDate = _installAttributes.GetNow();
                // Maturity is the day before the same date N months on, e.g. a start of 10 March
                // with 12 months gives 9 March of the next year.
                DateTime contractMaturityDate = firstPaymentDate.AddMonths(orderMaxPeriod).AddDays(-1);
                // Truncates the per-installment value to cents and leaves the remainder on the
                // first payment. Example: Total 100 with 3 installments gives 3333.33 truncated to
                // 3333, so 33.33, and the first payment is 100 - 33.33 * 2 = 33.34. Zero
                // installments throws DivideByZeroException, which the catch below turns into a
                // generic failure.
                decimal monthlyValue = Math.Truncate(order.Total / paymentInformation.Installments * 100) / 100;
                decimal firstPaymentValue = order.Total - monthlyValue * (paymentInformation.Installments - 1);
                // The contract value is the larger of the two, rounded up to a whole unit; 34 in
                // the example above.
                decimal monthlyPaymentValue = Math.Ceiling(monthlyValue > firstPaymentValue ? monthlyValue : firstPaymentValue);

                // The token is fetched once here and passed to every later call, so opt-in,
                // recurrence and transaction creation do not authenticate again.
                if (string.IsNullOrEmpty(accessToken))
                {
                    var authResult = marvinApi.Auth(ralsazoCNPJ);
                    if (!authResult.Success)
                        return ServiceResult<UpStoreTransactionResult>.BuildFail("Erro ao solicitar autenticação Marvin. " + (authResult.Message ?? authResult.ErrorMessage));

                    accessToken = authResult.Result;
                }

                // The buyer's CPF is sent, falling back to the CNPJ; with createCompanyPreSignup
                // false, a successful opt-in is saved as the company's Optin flag.
                var optInResult = RequestOptIn(company, false, order.User.FullName, order.User.Email, order.User.CPF ?? order.User.CNPJ, order.User.PhoneNumber, accessToken);
                if (!optInResult.Success)
                    return ServiceResult<UpStoreTransactionResult>.BuildFail("Erro ao solicitar OptIn Marvin. " + (optInResult.Message ?? optInResult.ErrorMessage));

                // The result can be an existing open contract for this order rather than a new
                // one; see CreateRecurrence.
                var recurrenceResult = CreateRecurrence(order.OrderID, paymentInformation.Installments, (UpStoreEnum)order.UpStore.UpStoreID, contractMaturityDate, monthlyPaymentValue, ralsazoCNPJ, companyCNPJ, accessToken);
                if (!recurrenceResult.Success)
                    return ServiceResult<UpStoreTransactionResult>.BuildFail("Erro ao criar recorrência Marvin. " + (recurrenceResult.Message ?? recurrenceResult.ErrorMessage));

                // CreateTransaction receives the cents-truncated monthlyValue and
                // firstPaymentValue, not the rounded-up contract value. The first payment date is
                // shifted by ExtendedDueDateDays, and null counts as 0.
                var transactionResult = CreateTransaction(order, paymentInformation.Installments, orderMaxPeriod, company, firstPaymentDate.AddDays(marvinGlobalConfig.Config.ExtendedDueDateDays ?? 0),  contractMaturityDate, recurrenceResult.Result.recurrenceContractId, monthlyValue, firstPaymentValue, ralsazoCNPJ, accessToken);
                if (!transactionResult.Success)
                {
                    // Because this call is not forced, it only cancels a contract stamped less
                    // than a minute ago with status ACTIVE or CREATED; a reused older contract
                    // stays open.
                    CancelRecurrence(recurrenceResult.Result, accessToken);
                    return ServiceResult<UpStoreTransactionResult>.BuildFail("Erro ao solicitar transação para Marvin. " + (transactionResult.Message ?? transactionResult.ErrorMessage));
                }

                List<UpStorePaymentTransaction> transactions = transactionResult.Result;
                // The first transaction with a gateway ID is either the one requested immediately
                // or the "Pending_" placeholder; later installments carry no gateway ID yet.
                var transaction = transactions.FirstOrDefault(t => !string.IsNullOrEmpty(t.GatewayTransactionID));
                if (transaction == null || string.IsNullOrEmpty(transaction.GatewayTransactionID))
                {
                    return ServiceResult<UpStoreTransactionResult>.BuildFail("Transação inválida: o Id da transação está vazio.");
                }

                // OrderStatus comes from the stored gateway status string; the placeholder's
                // NOT_REQUESTED gives Active, and an unparseable status throws ArgumentException
                // into the catch below.
                var result = new UpStoreTransactionResult()
                {
                    OrderID = order.OrderID,
                    PaymentProvider = UpStorePaymentProvidersEnum.Marvin,
                    PaymentMethod = (UpStorePaymentMethodsEnum)paymentInformation.PaymentMethodID,
                    OrderStatus = ConvertPaymentStatusToUpStoreOrderStatusEnum(transaction.GatewayTransactionStatusID),
                    TransactionID = transaction.GatewayTransactionID,
                    Status = transaction.Status,
                    PaymentLink = transaction.PaymentLink ?? string.Empty,
                    Installments = paymentInformation.Installments,
                    Transactions = transactions
                };

                // The order status is set in memory as the enum name; this method does not save
                // the order.
                order.Status = result.OrderStatus.ToString();

                return ServiceResult<UpStoreTransactionResult>.BuildSuccess(result);
            }
            catch (Exception e)
            {
                // Every exception from the steps above is logged with its message, while the
                // caller only receives the generic text.
                _logger.WriteError(e, "Erro ao enviar transação para Marvin", string.Format("Erro ao enviar transação para Marvin: {0}", e.Message));
                return ServiceResult<UpStoreTransactionResult>.BuildFail("Erro ao enviar transação para Marvin.");
            }
        }


        /// <summary>
        /// Applies a payment-updated notification: finds the stored transaction by gateway payment
        /// ID, updates its status and its order's status, then refreshes the signature menu item.
        /// </summary>
        public ServiceResult ProcessPaymentUpdated(MarvinPaymentUpdated marvinPaymentUpdated)
        {
            // Precondition: ClientId must be zero or negative; a positive value throws instead of
            // returning a failed result.
            if (_installAttributes.ClientId > 0)
                throw new Exception("Marvin Business - ProcessPaymentUpdated method requires a negative Install Id");

            // The full payload is logged before the lookup, so unknown payment IDs still leave a
            // trace.
            _logger.WriteMessage("Marvin - ProcessPaymentUpdated", "ProcessPaymentUpdated: " + JsonHelper.Serialize(marvinPaymentUpdated), MethodBase.GetCurrentMethod());

            UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(_installAttributes, _logger);
            UpStorePaymentTransaction transaction = upStoreDataAccess.UpStorePaymentTransactionGetByGatewayTransactionIDText(marvinPaymentUpdated.data.paymentId, UpStorePaymentProvidersEnum.Marvin);
            if (transaction == null)
            {
                _logger.WriteError(null, "Marvin - ProcessPaymentUpdated", "Payment Id " + marvinPaymentUpdated.data.paymentId + " not found  PaymentUpdated: " + JsonHelper.Serialize(marvinPaymentUpdated), MethodBase.GetCurrentMethod());
                return ServiceResult.BuildFail("Payment Id " + marvinPaymentUpdated.data.paymentId + " not found");
            }
            if (transaction.UserId > 0)
            {
                // From here on, _installAttributes points at the transaction user's install and
                // stays changed for later calls on this instance, while upStoreDataAccess keeps
                // the attributes it was built with.
                _installAttributes = InstallAttributes.CreateFake(transaction.UserId);
            }
            // An unparseable status is logged and becomes Unknown; parsed statuses without their
            // own case become Canceled.
            UpStoreTransactionStatusEnum transactionStatus = ConvertPaymentStatusToTransactionStatus(marvinPaymentUpdated.data.status);

            if (transactionStatus != transaction.Status)
            {
                // A Paid transaction is never moved back to WaitingPayment; any other change
                // updates both the transaction and its order, and an unchanged status writes
                // nothing.
                if (!(transactionStatus == UpStoreTransactionStatusEnum.WaitingPayment && transaction.Status == UpStoreTransactionStatusEnum.Paid))
                {
                    // The raw gateway status is stored as both the transaction status ID and the
                    // signature status ID.
                    upStoreDataAccess.UpStorePaymentTransactionStatusUpdate(marvinPaymentUpdated.data.paymentId, transactionStatus, UpStorePaymentProvidersEnum.Marvin, marvinPaymentUpdated.data.status, marvinPaymentUpdated.data.status);
                    // The order's expire date is recomputed from the latest expire date among its
                    // payments before the order status is written.
                    DateTime? maxExpireDate = upStoreDataAccess.GetMaxExpireByPayment(transaction.OrderID);
                    // Uses the strict converter, so an unparseable status (already mapped to
                    // Unknown above) throws here, and nothing in this method catches it.
                    upStoreDataAccess.UpStoreOrderStatusUpdate(transaction.OrderID, ConvertPaymentStatusToUpStoreOrderStatusEnum(marvinPaymentUpdated.data.status), maxExpireDate, null);
                }
            }

            // Runs whether or not any status changed, using the possibly replaced install
            // attributes.
            new UpStoreBusiness(_installAttributes, _logger).UpstoreSignatureMenuItemGet(true);

            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Gets a token, checks the company CNPJ, runs the opt-in in pre-signup mode, then queries
        /// the receivable balance.
        /// </summary>
        public ServiceResult<MarvinBalance> GetReceivableBalance(string userName, string userEmail, string CPF, string userPhone, string token = null)
        {
            //ralsazoCNPJ
            string ralsazoCNPJ = Configuration.GetString("xCNPJ", null, true);
            // GetAccessToken returns null when authentication fails, and that null is passed on to
            // the following calls.
            token = GetAccessToken(token, ralsazoCNPJ);

            Company company = new CompanyBusiness(_installAttributes, _logger).Get(false);
            if (string.IsNullOrWhiteSpace(company.CNPJ))
                return ServiceResult<MarvinBalance>.BuildFail(missingCNPJ);

            string companyCNPJ = company.CNPJ.GetNumericCharacters();
            //optIn
            var optInResult = RequestOptIn(company, true, userName, userEmail, CPF, userPhone, token);
            if (!optInResult.Success)
                return ServiceResult<MarvinBalance>.BuildFail(optInResult);

            //getbalance
            var balanceResult = marvinApi.GetReceivableBalance(companyCNPJ, token);
            if (!balanceResult.Success)
                return ServiceResult<MarvinBalance>.BuildFail(balanceResult);

            // BuildMarvinBalance copies the six fixed interval buckets.
            return ServiceResult<MarvinBalance>.BuildSuccess(BuildMarvinBalance(balanceResult.Result));
        }

        /// <summary>
        /// Cancela transacao da UPStore. Utilizado apenas na devolução de pedidos
        /// </summary>
        /// <param name="transactions"></param>
        /// <returns></returns>
        public ServiceResult CancelUpStoreTransacion(UpStoreOrder order, List<UpStorePaymentTransaction> transactions, bool totalRefunding, string reason)
        {
            UpStorePaymentTransaction lastPaidTransaction = null;
            // A null list returns success before any availability check or authentication.
            if (transactions == null)
                return ServiceResult.BuildSuccess();

            // Installments holds the installment index set by CreateTransaction, so this finds a
            // first installment whose gateway date is at most 7 whole days old. TimeSpan.Days
            // truncates, so 7 days and 23 hours still counts. These are the refunds
            // CancelTransaction makes even without totalRefunding, and only they require the
            // gateway to be available.
            bool confirmedRefunding = transactions.Any(transaction =>
            {
                if (transaction.Installments == 1)
                {
                    if (transaction.GatewayTransactionDate.HasValue)
                        return (DateTime.Now - transaction.GatewayTransactionDate.Value).Days <= 7;
                }
                return false;
            });
            if (confirmedRefunding)
            {
                var marvinConfiguration = partnersBusiness.PartnerConfigGetEx<MarvinGlobalConfiguration>(PartnersEnum.Marvin);

                DateTime? nextAvailableDay;
                // Outside the configured window, the whole cancellation is refused before any API
                // call.
                if (!IsMarvinAvailable(marvinConfiguration.Config, out nextAvailableDay))
                    return ServiceResult.BuildFail(MarvinNotAvailable + (nextAvailableDay != null ? "<br/>Por favor, tente novamente após " + nextAvailableDay.Value.ToString("dd/MM/yyyy HH:mm") : ""));
            }

            string ralsazoCNPJ = Configuration.GetString("xCNPJ", null, true);
            // Always authenticates here, and a failed authentication is returned as is.
            var authResult = marvinApi.Auth(ralsazoCNPJ);
            if (!authResult.Success)
                return authResult;

            StringBuilder sb = new StringBuilder();
            UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(_installAttributes, _logger);

            //Cancelamento de transacoes avulsas com devolução
            transactions.ForEach(t => CancelTransaction(t, order.OrderID, totalRefunding, reason, ref lastPaidTransaction, upStoreDataAccess, sb, authResult.Result));

            //cancelamento da recorrencia
            MarvinRecurrenceContract marvinRecurrenceContract = GetOpenRecurrenceContract(order.OrderID);
            // Forced, so the one-minute limit in CancelRecurrence does not apply here.
            CancelRecurrence(marvinRecurrenceContract, authResult.Result, true);

            string errors = sb.ToString();
            // Any recorded failure fails the whole call after logging and emailing the collected
            // text, and order.Expire is then left unchanged.
            if (errors.Length > 0)
            {
                _logger.WriteError(null, "Cancelmento de Pedido Upstore tem falhas", errors);
                sendErrorEmail("Cancelamento Assinatura MARVIN", sb.ToString());
                return ServiceResult.BuildFail(errors);
            }
            
            // Only on full success is the order's expiry set to the current local time, in memory.
            order.Expire = DateTime.Now;
            
            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// The two blocks are independent; a transaction cancelled by the first now has status
        /// Canceled, so the second skips it. Its status is written once at the end, and only if it
        /// changed.
        /// </summary>
        void CancelTransaction(UpStorePaymentTransaction transaction, int orderId, bool totalRefunding, string reason, ref UpStorePaymentTransaction lastPaidTransaction, UpStoreDataAccess upStoreDataAccess, StringBuilder sb, string token)
        {
            bool hasToSaveStatus = false;
            //Cancelamento de transacoes em aberto
            if (transaction.GatewayTransactionID != null && transaction.Status == UpStoreTransactionStatusEnum.WaitingPayment)
            {
                var result = marvinApi.CancelPaymentTransacion(transaction.GatewayTransactionID, token);
                if (result.Success)
                {
                    // The gateway ID serves as both the transaction ID and the external ID of the
                    // partner record.
                    SavePartnerTransaction(transaction.GatewayTransactionID, transaction.GatewayTransactionID, result.Json, orderId, PartnerTransactionType.CancelTransaction);
                    transaction.Status = UpStoreTransactionStatusEnum.Canceled;
                    hasToSaveStatus = true;
                }
                else
                {
                    sb.Append("Instalação: ");
                    sb.Append(_installAttributes.ClientId);
                    sb.Append("   Cancelamento do pagamento: ");
                    sb.Append(transaction.GatewayTransactionID);
                    sb.Append("   Mensagem de erro:");
                    sb.AppendLine(result.ErrorMessage);
                }
            }

            //Cancelamento de transacoes quitadas
            if (transaction.Status == UpStoreTransactionStatusEnum.Paid)
            {

                // Keeps the paid transaction with the latest Date through the ref parameter,
                // shared across every call made by the caller's ForEach.
                if (lastPaidTransaction == null || transaction.Date > lastPaidTransaction.Date)
                    lastPaidTransaction = transaction;

                // Refunds when a full refund is requested, or when this first installment was paid
                // within the last 7 whole days, the same test the caller uses for
                // confirmedRefunding.
                if (totalRefunding ||
                    (transaction.Installments == 1 &&
                    transaction.GatewayTransactionDate != null &&
                    (DateTime.Now - transaction.GatewayTransactionDate.Value).Days <= 7))
                {
                    // Refunds the full recorded PaymentValue of this transaction.
                    var result = marvinApi.RefundPayment(transaction.GatewayTransactionID, transaction.PaymentValue, reason, token);
                    if (result.Success)
                    {
                        SavePartnerTransaction(transaction.GatewayTransactionID, transaction.GatewayTransactionID, result.Json, orderId, PartnerTransactionType.RefundPayment);
                        transaction.Status = UpStoreTransactionStatusEnum.Refunded;
                        hasToSaveStatus = true;

                        // The period end is cut to now, and both gateway status fields take the
                        // refund response status, which the update below then writes.
                        transaction.GatewaySignatureCurrentPeriodEnd = DateTime.Now;
                        transaction.GatewaySignatureStatusID = result.Result.status;
                        transaction.GatewayTransactionStatusID = result.Result.status;
                    }
                    else
                    {
                        sb.Append("Instalação: ");
                        sb.Append(_installAttributes.ClientId);
                        sb.Append("   Devolução do pagamento: ");
                        sb.Append(transaction.GatewayTransactionID);
                        sb.Append("   Mensagem de erro:");
                        sb.AppendLine(result.ErrorMessage);
                    }
                }
            }
            // The signature status written is the refund status after a refund, and otherwise
            // whatever the transaction already held.
            if (hasToSaveStatus)
                upStoreDataAccess.UpStorePaymentTransactionStatusUpdate(transaction.GatewayTransactionID, transaction.Status, UpStorePaymentProvidersEnum.Marvin, transaction.GatewayTransactionStatusID, transaction.GatewaySignatureStatusID);

        }

        /// <summary>
        /// Fixed 30-day offset: CreateTransaction adds it to the first payment date to get the
        /// first expiration date, and CreateRecurrence passes it when creating the contract.
        /// </summary>
        int getDaysUntilMaturity()
        {
            return 30;
        }

        /// <summary>
        /// Always returns success; with a null configuration the defaults are disabled and 09:00 to
        /// 20:00. SetMarvinIsActive reads marvinConfiguration.Config directly, so that case ends in
        /// the catch with isEnable false.
        /// </summary>
        public ServiceResult<Models.UpStore.UpstorePaymentMethod> GetUpstorePaymentMethod()
        {
            UpstorePaymentMethod result = new UpstorePaymentMethod();
            try
            {
                var marvinConfiguration = partnersBusiness.PartnerConfigGetEx<MarvinGlobalConfiguration>(PartnersEnum.Marvin);

                result.paymentMethods = UpStorePaymentMethodsEnum.Marvin;
                result.Name = "MARVIN";
                result.isEnable = marvinConfiguration?.Config.isMarvinEnabled ?? false;
                result.StartTime = marvinConfiguration?.Config.StartTime ?? "09:00:00";
                result.EndTime = marvinConfiguration?.Config.EndTime ?? "20:00:00";
                // The returned weekdays are fixed to Monday through Friday as DayOfWeek numbers,
                // regardless of the configured Weekdays that IsMarvinAvailable checks.
                result.Weekdays = "1,2,3,4,5";
                result.DownTimeMessage = marvinConfiguration?.Config.DownTimeMessage;
                SetMarvinIsActive(marvinConfiguration.Config, result);

                // Only set when nothing above threw.
                result.BackOnlineMessage = "Agora você pode pagar a RalsaZo com os seus recebíveis. Gostaria de volta para a UPstore ?";
            }
            catch (Exception ex)
            {
                _logger.WriteError(ex, "Marvin - GetUpstorePaymentMethod Error", "GetUpstorePaymentMethod ERROR: " + ex.Message);
                result.isEnable = false;
            }

            return ServiceResult<UpstorePaymentMethod>.BuildSuccess(result);
        }

        /// <summary>
        /// Copies the availability result and the next available moment into the returned payment
        /// method.
        /// </summary>
        private void SetMarvinIsActive(MarvinGlobalConfiguration marvinConfiguration, UpstorePaymentMethod paymentMethod)
        {
            paymentMethod.isActive = IsMarvinAvailable(marvinConfiguration, out DateTime? nextAvailableDay);
            paymentMethod.NextAvailableDay = nextAvailableDay;
        }

        /// <summary>
        /// Reports whether the gateway can be used right now, and otherwise computes when it next
        /// opens.
        /// </summary>
        private bool IsMarvinAvailable(MarvinGlobalConfiguration marvinConfiguration, out DateTime? nextAvailableDay)
        {
            nextAvailableDay = null;
            try
            {
                // The always-on flag skips the time, weekday and holiday checks, and
                // nextAvailableDay stays null.
                if (marvinConfiguration.is24hx7)
                    return true;

                BankHolidaysDataAccess bankHolidaysDataAccess = new BankHolidaysDataAccess(_logger);

                DateTime now = DateTime.Now;
                // Missing times mean the whole day. The window is half-open, so exactly the end
                // time counts as closed.
                var startTime = TimeSpan.Parse(marvinConfiguration.StartTime ?? "00:00:00");
                var endTime = TimeSpan.Parse(marvinConfiguration.EndTime ?? "23:59:59");

                if (now.TimeOfDay >= startTime && now.TimeOfDay < endTime)
                {
                    // Weekdays is matched by substring search for the DayOfWeek number (Sunday 0
                    // through Saturday 6); "1,2,3,4,5" accepts Monday (1) and rejects Sunday (0).
                    // The day must also be a business day in the holiday table.
                    if ((marvinConfiguration.Weekdays.IndexOf(((int)now.DayOfWeek).ToString()) >= 0) &&
                        bankHolidaysDataAccess.getIsBusinessDay(now.Date))
                        return true;
                }

                // Uses business-day offset 1 once the current time is at or past the start time,
                // and 0 before it, then adds the start time to that date. Example: 08:00 with a
                // 09:00 start asks for offset 0; 21:00 asks for offset 1.
                nextAvailableDay = bankHolidaysDataAccess.getNthBusinessDay(now.Date, now.TimeOfDay >= startTime ? 1 : 0).Add(startTime);
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as an unparseable time or null Weekdays, reports unavailable
                // with nextAvailableDay still null.
                _logger.WriteError(ex, "Marvin - IsMarvinAvailable Error", "IsMarvinAvailable marvinConfiguration: " + marvinConfiguration + "  ERROR: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Convenience overload that loads the current install's company.
        /// </summary>
        public ServiceResult RequestOptIn(bool createCompanyPreSignup, string userName, string userEmail, string CPF, string userPhone, string accessToken = null)
        {
            Company company = new CompanyBusiness(_installAttributes, _logger).Get(false);
            return RequestOptIn(company, createCompanyPreSignup, userName, userEmail, CPF, userPhone, accessToken);
        }

        public ServiceResult RequestOptIn(Company company, bool createCompanyPreSignup, string userName, string userEmail, string CPF, string userPhone, string accessToken = null)
        {
            // Once the company config has Optin true, the method returns success without any API
            // call or token check.
            if (GetCompanyConfig().Config.Optin)
                return ServiceResult.BuildSuccess();

            //ralsazoCNPJ
            string ralsazoCNPJ = Configuration.GetString("xCNPJ", null, true);

            if (string.IsNullOrEmpty(accessToken))
            {
                var authResult = marvinApi.Auth(ralsazoCNPJ);
                if (!authResult.Success)
                    return authResult;

                accessToken = authResult.Result;
            }

            // The CNPJ check comes after authentication, so the auth call happens even when the
            // CNPJ is missing.
            if (string.IsNullOrWhiteSpace(company.CNPJ))
                return ServiceResult<MarvinBalance>.BuildFail(missingCNPJ);

            string companyCNPJ = company.CNPJ.GetNumericCharacters();
            // createCompanyPreSignup is passed by ref, so the API call can change it; its value
            // after the call decides whether the flag is saved.
            var optInResult = marvinApi.RequestOptIn(companyCNPJ, company.Name, company.AlternativeName, ref createCompanyPreSignup, userName, userEmail, CPF, userPhone, accessToken);
            if (!optInResult.Success)
                return optInResult;

            // The flag is saved only for a non-pre-signup outcome; GetCompanyConfig gives a new
            // record the gateway partner ID and Active true before it is saved.
            if (!createCompanyPreSignup)
            {
                var companyConfig = GetCompanyConfig();
                companyConfig.Config.Optin = true;
                partnersBusiness.CompanyPartnerConfigSaveEx<MarvinCompanyConfig>(companyConfig);
            }

            return optInResult;
        }
        /// <summary>
        /// Returns the stored open contract for the order while it is still due, otherwise creates
        /// a new contract and stores it under the order ID.
        /// </summary>
        ServiceResult<MarvinRecurrenceContract> CreateRecurrence(int orderId, int installments, UpStoreEnum upStoreId, DateTime contractMaturityDate, decimal monthlyPaymentValue, string ralsazoCNPJ, string companyCNPJ, string accessToken = null)
        {
            // Each new contract request gets a fresh GUID as its reference.
            string reference = Guid.NewGuid().ToString();

            MarvinRecurrenceContract openContract = GetOpenRecurrenceContract(orderId);
            if (openContract != null)
            {
                // A stored contract due after today is returned as is, with no API call, and
                // logged as an error.
                if (openContract.dueDate > DateTime.Today)
                {
                    _logger.WriteError(null, "Marvin - Recorrencia ainda ativa.", $"Recorrencia ativa: {JsonHelper.Serialize(openContract)}, Upstore: {upStoreId}");
                    return ServiceResult<MarvinRecurrenceContract>.BuildSuccess(openContract);
                }
                else
                {
                    // An expired stored contract is only marked CANCELLED locally; no gateway call
                    // is made.
                    RemoveRecurrenceContract(openContract);
                }
            }

            var recurrenceContractResult = marvinApi.CreateNewRecurrenceContract(ralsazoCNPJ, companyCNPJ, reference, monthlyPaymentValue, contractMaturityDate, getDaysUntilMaturity(), installments, "Contratação UpStore", true, accessToken);
            if (!recurrenceContractResult.Success)
                return ServiceResult<MarvinRecurrenceContract>.BuildFail(recurrenceContractResult);

            _logger.WriteMessage("Marvin Business - CreateTransaction", "RecurrenceContractResponse: " + JsonHelper.Serialize(recurrenceContractResult.Result), MethodBase.GetCurrentMethod());

            // Date is stamped with the local time, which CancelRecurrence uses for its one-minute
            // window.
            var marvinRecurrenceContract = BuildMarvinRecurrenceContract(recurrenceContractResult.Result, upStoreId, orderId);

            // Saved with the order ID as TransactionID, the key that GetOpenRecurrenceContract
            // reads.
            SaveOpenRecurrenceContract(marvinRecurrenceContract);

            return ServiceResult<MarvinRecurrenceContract>.BuildSuccess(marvinRecurrenceContract);
        }

        /// <summary>
        /// Cancels a contract at the gateway and then marks the stored record CANCELLED, for open
        /// statuses only.
        /// </summary>
        void CancelRecurrence(MarvinRecurrenceContract marvinRecurrenceContract, string accessToken, bool forced = false)
        {
            if (marvinRecurrenceContract != null)
            {
                // Only ACTIVE or CREATED on the passed object qualify; any other status makes this
                // a no-op.
                if (marvinRecurrenceContract.status == "ACTIVE" ||
                    marvinRecurrenceContract.status == "CREATED")
                {
                    // Without forced, only a contract stamped less than a minute ago qualifies; a
                    // Date of 10:00:00 allows cancelling until just before 10:01:00.
                    if (forced || marvinRecurrenceContract.Date.AddMinutes(1) > DateTime.Now)
                    {
                        var cancelResult = marvinApi.CancelRecurrentContract(marvinRecurrenceContract.recurrenceContractId, accessToken);
                        if (!cancelResult.Success)
                        {
                            // A failed API cancel is logged and emailed, and the email is wrapped
                            // again so its failure cannot escape.
                            _logger.WriteError(null, "Cancelamento de Recorrência", $" OrderId: {marvinRecurrenceContract.OrderID}  Recorrência {marvinRecurrenceContract.recurrenceContractId}  cancelamento FALHOU " + cancelResult.ErrorMessage);
                            try
                            {
                                sendErrorEmail("MARVIN Cancelamento recorrencia falhou", "Não foi possível cancelar a recorrência Marvin. \n" + cancelResult.ErrorMessage + "\nmarvinRecurrenceContract: " + JsonHelper.Serialize(marvinRecurrenceContract));
                            }
                            catch (Exception e)
                            {
                                _logger.WriteError(e, "Envio email de erro Cancelamento de Recorrência", $" OrderId: {marvinRecurrenceContract.OrderID}  Recorrência {marvinRecurrenceContract.recurrenceContractId}  cancelamento FALHOU " + cancelResult.ErrorMessage + "   ERRO envio EMAIL: " + e.Message);
                            }
                        }
                        // The local record is marked CANCELLED whether or not the API cancel
                        // succeeded.
                        RemoveRecurrenceContract(marvinRecurrenceContract);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one transaction per installment, all sharing one Transaction GUID and the
        /// recurrence contract ID, and adds each to both the returned list and
        /// order.Payment.Transactions.
        /// </summary>
        ServiceResult<List<UpStorePaymentTransaction>> CreateTransaction(UpStoreOrder order, int installments, int monthCount, Company company, DateTime firstPaymentDate, DateTime contractMaturityDate, string recurrenceContractId, decimal monthlyPaymentValue, decimal firstPaymentValue, string ralsazoCNPJ, string accessToken)
        {
            try
            {
                Stopwatch stopWatchCall = Stopwatch.StartNew();
                List<UpStorePaymentTransaction> upStorePaymentTransactions = new List<UpStorePaymentTransaction>();

                // The CNPJ is checked again because this method takes any Company.
                if (string.IsNullOrWhiteSpace(company.CNPJ))
                    return ServiceResult<List<UpStorePaymentTransaction>>.BuildFail(missingCNPJ);
                string companyCNPJ = company.CNPJ.GetNumericCharacters();

                if (string.IsNullOrEmpty(accessToken))
                {
                    var authResult = marvinApi.Auth(ralsazoCNPJ);
                    if (!authResult.Success)
                        return ServiceResult<List<UpStorePaymentTransaction>>.BuildFail(authResult);

                    accessToken = authResult.Result;
                }

                // Makes sure the order's list exists so the Add calls below work.
                if (order.Payment.Transactions == null)
                    order.Payment.Transactions = new List<UpStorePaymentTransaction>();
                order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.Marvin;

                DateTime paymentDate = firstPaymentDate;
                string transaction = Guid.NewGuid().ToString();
                // The first expiration date is 30 days after the first payment date, and each
                // later installment adds one month to it.
                DateTime maturityDate = firstPaymentDate.AddDays(getDaysUntilMaturity());
                // Months per installment use integer division: 12 months over 3 installments give
                // 4, and 12 over 5 give 2, so the periods cover 10 months.
                int monthStep = (monthCount / installments);

                DateTime signatureCurrentPeriodStart = firstPaymentDate;
                // Only the first installment stores firstPaymentValue; each iteration then
                // switches PaymentValue to monthlyPaymentValue.
                decimal paymentValue = firstPaymentValue;
                UpStorePaymentTransaction firstTransaction = null;
                // Trace with 3 installments, a start of 10 March and monthStep 4: the periods are
                // 10 Mar to 10 Jul, 10 Jul to 10 Nov and 10 Nov to 10 Mar; the payment dates are
                // 10 Mar, 10 Apr and 10 May.
                for (int i = 1; i <= installments; i++)
                {
                    var signatureCurrentPeriodEnd = signatureCurrentPeriodStart.AddMonths(monthStep);

                    UpStorePaymentTransaction upStorePaymentTransaction = new UpStorePaymentTransaction
                    {
                        Transaction = transaction,
                        OrderID = order.OrderID,
                        Date = paymentDate,
                        Installments = i,
                        PaymentMethod = (int)UpStorePaymentMethodsEnum.Marvin,
                        PaymentValue = paymentValue,
                        PaymentExpirationDate = maturityDate,
                        GatewayTransactionDate = null,
                        GatewaySignatureCurrentPeriodStart = signatureCurrentPeriodStart,
                        GatewaySignatureCurrentPeriodEnd = signatureCurrentPeriodEnd,
                        Status = UpStoreTransactionStatusEnum.Pending,
                        GatewaySignatureID = recurrenceContractId
                    };

                    // Only an installment whose date has already come is requested now; with
                    // ExtendedDueDateDays null or 0, the first date is
                    // _installAttributes.GetNow().
                    if (upStorePaymentTransaction.Date <= DateTime.Now)
                    {
                        // Sends monthlyPaymentValue as the amount, with a description labelled as
                        // installment 1 of N.
                        var paymentResult = marvinApi.CreateNewPayment(transaction, monthlyPaymentValue, companyCNPJ, recurrenceContractId, null, $"Contratação UpStore pagamento - 1/{installments}" , accessToken);
                        if (!paymentResult.Success)
                            return ServiceResult<List<UpStorePaymentTransaction>>.BuildFail(paymentResult);

                        upStorePaymentTransaction.GatewayTransactionID = paymentResult.Result.paymentId;
                        upStorePaymentTransaction.GatewayTransactionStatusID = paymentResult.Result.status;
                        upStorePaymentTransaction.GatewayTransactionDate = DateTime.Now;
                        upStorePaymentTransaction.PaymentLink = paymentResult.Result.paymentLink;
                        upStorePaymentTransaction.Status = ConvertPaymentStatusToTransactionStatus(paymentResult.Result.status);

                        // Keeps the first requested transaction for the summary log after the
                        // loop.
                        firstTransaction = firstTransaction ?? upStorePaymentTransaction;

                        // The full response is saved as a partner transaction under the shared
                        // Transaction GUID.
                        SavePartnerTransaction(upStorePaymentTransaction.Transaction, upStorePaymentTransaction.GatewayTransactionID, JsonHelper.Serialize(paymentResult.Result), order.OrderID, PartnerTransactionType.Transaction);

                        // An Unknown status is only logged; the transaction is kept and success is
                        // still returned.
                        if (upStorePaymentTransaction.Status == UpStoreTransactionStatusEnum.Unknown)
                            _logger.WriteError(null, "MARVIN - Invalid Payment Transaction STATUS", "MARVIN - Invalid Payment Transaction " + paymentResult.Json, MethodBase.GetCurrentMethod());
                    }
                    else if (firstTransaction == null)
                    {
                        // A future first installment gets a "Pending_" GUID placeholder and
                        // NOT_REQUESTED, so the caller finds a gateway ID and maps the order to
                        // Active; later future installments keep a null gateway ID.
                        upStorePaymentTransaction.GatewayTransactionID = "Pending_" + Guid.NewGuid().ToString();
                        upStorePaymentTransaction.Status = UpStoreTransactionStatusEnum.Pending;
                        upStorePaymentTransaction.GatewayTransactionStatusID = PaymentStatus.NOT_REQUESTED.ToString();
                        firstTransaction = upStorePaymentTransaction;
                    }

                    upStorePaymentTransactions.Add(upStorePaymentTransaction);
                    order.Payment.Transactions.Add(upStorePaymentTransaction);

                    // Payment and expiration dates advance one month per installment, independent
                    // of monthStep.
                    paymentDate = paymentDate.AddMonths(1);
                    maturityDate = maturityDate.AddMonths(1);
                    signatureCurrentPeriodStart = signatureCurrentPeriodEnd;
                    paymentValue = monthlyPaymentValue;
                }

                stopWatchCall.Stop();
                // firstTransaction is set here because the first iteration fills it in either
                // branch; zero installments already threw at the division above.
                _logger.WriteMessage("Marvin - transaction sent", string.Format("UpStore {0} value: {1} status: {2}", order.UpStore, firstTransaction.PaymentValue, firstTransaction.Status), MethodBase.GetCurrentMethod(), stopWatchCall.ElapsedMilliseconds);


                return ServiceResult<List<UpStorePaymentTransaction>>.BuildSuccess(upStorePaymentTransactions);
            }
            catch (Exception e)
            {
                // Stops only in an attached debugger, then logs and returns a failure that carries
                // the exception.
                if (Debugger.IsAttached) Debugger.Break();
                _logger.WriteError(e, "Marvin CreateTransaction");
                return ServiceResult<List<UpStorePaymentTransaction>>.BuildFail("Falha na solicitação de pagamento Marvin", e);
            }
        }

        /// <summary>
        /// Requests a gateway payment for each given transaction and returns success with a
        /// timestamped text log; a failing item is logged and skipped without stopping the others.
        /// </summary>
        public ServiceResult<string> CreatePayments(List<UpStorePaymentTransactionEx> transactionList, string accessToken = null)
        {
            StringBuilder sbResult = new StringBuilder();

            //ralsazoCNPJ
            string ralsazoCNPJ = Configuration.GetString("xCNPJ", null, true);

            if (string.IsNullOrEmpty(accessToken))
            {
                var authResult = marvinApi.Auth(ralsazoCNPJ);
                if (!authResult.Success)
                    return ServiceResult<string>.BuildFail("Erro ao solicitar autenticação Marvin. " + (authResult.Message ?? authResult.ErrorMessage));

                accessToken = authResult.Result;
            }


            transactionList.ForEach(transaction => 
            {
                string start = $"CreatePayment Intallation: {transaction.InstallId}  OrderId : {transaction.OrderID} PaymentDate: {transaction.Date}" ;
                Stopwatch stopWatchCall = Stopwatch.StartNew();
                try
                {
                    // Each item's company is read under a temporary install context built from its
                    // InstallId, not from this instance's install.
                    InstallAttributes installAttributes = InstallAttributes.CreateFake(transaction.InstallId, "");

                    var company = new CompanyBusiness(installAttributes, _logger).Get(false);
                    if (string.IsNullOrWhiteSpace(company.CNPJ))
                    {
                        string error = $"{start} Instalação {transaction.InstallId} sem CNPJ.";
                        sbResult.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss - "));
                        sbResult.AppendLine(error);
                        sbResult.AppendLine("");
                        _logger.WriteError(null, "Marvin - Instalação sem CNPJ", error, MethodBase.GetCurrentMethod(), stopWatchCall.ElapsedMilliseconds);
                        return;
                    }
                    string companyCNPJ = company.CNPJ.GetNumericCharacters();
                    // Uses the item's own value, Transaction GUID and signature ID (the recurrence
                    // contract), with a description labelled as installment k of N.
                    var paymentResult = marvinApi.CreateNewPayment(transaction.Transaction, transaction.PaymentValue, companyCNPJ, transaction.GatewaySignatureID, null, $"Contratação UpStore pagamento - {transaction.Installments}/{transaction.InstallmentCount}", accessToken);
                    if (!paymentResult.Success)
                    {
                        string error = $"{start} Criação de novo pagamento falhou (Marvin/v1/payments). " + FailedServiceResultToString(paymentResult);
                        sbResult.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss - "));
                        sbResult.AppendLine(error);
                        sbResult.AppendLine("");
                        _logger.WriteError(null, "Marvin - erro na API marvin/v1/payments", error, MethodBase.GetCurrentMethod(), stopWatchCall.ElapsedMilliseconds);
                        return;
                    }

                    // The results are set on the passed objects; this method itself writes only
                    // the partner-transaction record.
                    transaction.GatewayTransactionID = paymentResult.Result.paymentId;
                    transaction.GatewayTransactionStatusID = paymentResult.Result.status;
                    transaction.GatewayTransactionDate = DateTime.Now;
                    transaction.PaymentLink = paymentResult.Result.paymentLink;
                    transaction.Status = ConvertPaymentStatusToTransactionStatus(paymentResult.Result.status);

                    // Saved under the item's temporary install context.
                    SavePartnerTransaction(transaction.Transaction, transaction.GatewayTransactionID, JsonHelper.Serialize(paymentResult.Result), transaction.OrderID, PartnerTransactionType.Transaction, installAttributes);

                    string success = $"{start} Requisição enviada. ";
                    sbResult.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss - "));
                    sbResult.AppendLine(success);
                    sbResult.AppendLine("");

                    stopWatchCall.Stop();

                    _logger.WriteMessage("Marvin - Solicitação de pagamento realizada", success, MethodBase.GetCurrentMethod(), stopWatchCall.ElapsedMilliseconds);
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    string error = $"{start} Exception em CreatePayment. " + e.Message;
                    // Exception entries are appended without the timestamp prefix or trailing
                    // blank line that the other entries get.
                    sbResult.AppendLine(error);

                    _logger.WriteError(e, "Marvin - Exception em CreatePayment.", error, MethodBase.GetCurrentMethod(), stopWatchCall.ElapsedMilliseconds);
                    return;
                }
            });

            return ServiceResult<string>.BuildSuccess(sbResult.ToString());
        }

        /// <summary>
        /// Parses case-insensitively; an unparseable value is logged and mapped to Unknown, and
        /// parsed statuses without their own case, such as EXPIRED, map to Canceled.
        /// </summary>
        UpStoreTransactionStatusEnum ConvertPaymentStatusToTransactionStatus(string transactionStatus)
        {
            if (!Enum.TryParse(transactionStatus, true, out PaymentStatus marvinStatus))
            {
                _logger.WriteError(null, "MARVIN - Invalid Payment Transaction STATUS", "MARVIN - Invalid Payment Transaction STATUS:  " + transactionStatus);
                marvinStatus = PaymentStatus.UNKNOWN;
            }

            switch (marvinStatus)
            {
                case PaymentStatus.NOT_REQUESTED:
                    return UpStoreTransactionStatusEnum.Pending;
                case PaymentStatus.WAITING_PAYMENT:
                case PaymentStatus.PAYMENT_PROCESSING:
                    return UpStoreTransactionStatusEnum.WaitingPayment;
                case PaymentStatus.PAID:
                    return UpStoreTransactionStatusEnum.Paid;
                case PaymentStatus.UNKNOWN:
                    return UpStoreTransactionStatusEnum.Unknown;
                default:
                    return UpStoreTransactionStatusEnum.Canceled;
            }
        }

        /// <summary>
        /// Strict variant: an unparseable value throws ArgumentException, and UNKNOWN or any
        /// unlisted status maps to Expired.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertPaymentStatusToUpStoreOrderStatusEnum(string transactionStatus)
        {
            if (!Enum.TryParse(transactionStatus, true, out PaymentStatus marvinStatus))
                throw new ArgumentException("MARVIN - Invalid Payment Transaction " + transactionStatus);

            switch (marvinStatus)
            {
                case PaymentStatus.NOT_REQUESTED: //This status is the code response to an accepted guarantee that wasn't generated to a customer (no payment needed, it is an upgrade, a credit transfer or a new register).
                    return UpStoreOrderStatusEnum.Active;
                case PaymentStatus.WAITING_PAYMENT:
                case PaymentStatus.PAYMENT_PROCESSING:
                    return UpStoreOrderStatusEnum.PendingPayment;
                case PaymentStatus.PAID:
                    return UpStoreOrderStatusEnum.Confirmed;
                case PaymentStatus.EXPIRED:
                default:
                    return UpStoreOrderStatusEnum.Expired;
            }
        }

        /// <summary>
        /// Example: item quantities 1 and 3 with a product quantity of 12 give 12; an empty item
        /// list gives 1.
        /// </summary>
        private int getMaxPeriod(UpStoreOrder order)
        {
            int orderMaxPeriod = 1;
            foreach (var item in order.Items)
            {
                if (item.Quantity > orderMaxPeriod)
                    orderMaxPeriod = (int)item.Quantity;

                if ((item.Product?.Quantity ?? 0) > orderMaxPeriod)
                    orderMaxPeriod = item.Product?.Quantity ?? 0;
            }

            return orderMaxPeriod;
        }

        /// <summary>
        /// Overload that writes under this instance's install.
        /// </summary>
        void SavePartnerTransaction(string transactionId, string externalId, string json, int? orderId, PartnerTransactionType partnerTransactionType)
        {
            SavePartnerTransaction(transactionId, externalId, json, orderId, partnerTransactionType, _installAttributes);
        }

        /// <summary>
        /// The record is tagged with the gateway partner ID, and the order ID goes into
        /// SaleOrderPaymentID.
        /// </summary>
        void SavePartnerTransaction(string transactionId, string externalId, string json, int? orderId, PartnerTransactionType partnerTransactionType, InstallAttributes installAttributes)
        {
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = transactionId;
            partnerTransaction.ExternalReference = externalId;
            partnerTransaction.PartnerID = PartnersEnum.Marvin;
            partnerTransaction.JsonResponse = json;
            partnerTransaction.SaleOrderPaymentID = orderId;
            partnerTransaction.TransactionType = partnerTransactionType;
            new PartnerTransactionDataAccess(installAttributes, _logger).Save(partnerTransaction);
        }

        /// <summary>
        /// Date is the local creation time, which the one-minute check in CancelRecurrence compares
        /// against.
        /// </summary>
        MarvinRecurrenceContract BuildMarvinRecurrenceContract(RecurrenceContractResponse recurrenceContractResponse, UpStoreEnum upstoreId, int orderId)
        {
            return new MarvinRecurrenceContract()
            {
                UpStoreID = upstoreId,
                OrderID = orderId,
                recurrenceContractId = recurrenceContractResponse.recurrenceContractId,
                reference = recurrenceContractResponse.reference,
                status = recurrenceContractResponse.status,
                Date = DateTime.Now,
                createdAt = recurrenceContractResponse.createdAt,
                dueDate = recurrenceContractResponse.dueDate
            };
        }

        /// <summary>
        /// Copies each receivable interval bucket into the matching field.
        /// </summary>
        MarvinBalance BuildMarvinBalance(CheckBalanceResponse balanceResponse)
        {
            return new MarvinBalance()
            {
                available10days = balanceResponse.valueByInterval._10,
                available20days = balanceResponse.valueByInterval._20,
                available30days = balanceResponse.valueByInterval._30,
                available60days = balanceResponse.valueByInterval._60,
                available90days = balanceResponse.valueByInterval._90,
                available120days = balanceResponse.valueByInterval._120,
            };
        }

        /// <summary>
        /// Reads the record keyed by the order ID string and returns the contract whatever its
        /// status, or null when the record is missing or its JSON is empty.
        /// </summary>
        MarvinRecurrenceContract GetOpenRecurrenceContract(int orderID)
        {
            var transaction = new PartnerTransactionDataAccess(_installAttributes, _logger).GetByTransactionID(PartnersEnum.Marvin, orderID.ToString());
            if (transaction != null && !string.IsNullOrEmpty(transaction.JsonResponse))
            {
                return JsonHelper.Deserialize<MarvinRecurrenceContract>(transaction.JsonResponse);
            }
            return null;
        }

        /// <summary>
        /// The whole contract is serialized so GetOpenRecurrenceContract can restore it; the
        /// contract ID is the external reference.
        /// </summary>
        void SaveOpenRecurrenceContract(MarvinRecurrenceContract marvinRecurrenceContract)
        {
            SavePartnerTransaction(marvinRecurrenceContract.OrderID.ToString(), marvinRecurrenceContract.recurrenceContractId, JsonHelper.Serialize(marvinRecurrenceContract), marvinRecurrenceContract.OrderID, PartnerTransactionType.RecurrenceContract);
        }

        /// <summary>
        /// Reloads the stored record instead of using the passed object, changes only the status
        /// inside its JSON, and saves only when it was not already CANCELLED.
        /// </summary>
        void RemoveRecurrenceContract(MarvinRecurrenceContract marvinRecurrenceContract)
        {
            var transaction = new PartnerTransactionDataAccess(_installAttributes, _logger).GetByTransactionID(PartnersEnum.Marvin, marvinRecurrenceContract.OrderID.ToString());
            if (transaction != null && !string.IsNullOrEmpty(transaction.JsonResponse))
            {
                var contract = JsonHelper.Deserialize<MarvinRecurrenceContract>(transaction.JsonResponse);
                if (contract != null && contract.status != "CANCELLED")
                {
                    contract.status = "CANCELLED";
                    transaction.JsonResponse = JsonHelper.Serialize(contract);
                    new PartnerTransactionDataAccess(_installAttributes, _logger).Save(transaction);
                }
            }
        }

        /// <summary>
        /// Joins product names with commas; a null or empty order gives an empty string, and so
        /// does any exception, such as a null Product.
        /// </summary>
        string BuildUpstoreItems(UpStoreOrder order)
        {
            if (order == null || order.Items == null || order.Items.Count == 0)
                return "";

            try
            {
                return string.Join(",", order.Items.Select(i => i.Product.Name));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sends an alert with a fixed sender and fixed recipients on top of the app-settings email
        /// configuration; any failure is logged and swallowed.
        /// </summary>
        void sendErrorEmail(string subject, string body)
        {
            try
            {

                EmailConfig config = EmailConfig.CreateFromAppSettings(null);
                config.FromAddress = new MailAddress("alerts@company.example");
                config.ToAddressList.Add(new MailAddress("alerts@company.example"));
                config.ToAddressList.Add(new MailAddress("it@company.example"));
                Application.SendEmail(_logger, config, subject, body);
            }
            catch (Exception e)
            {
                _logger.WriteError(e, "Send Error E-mail failed", "E-mail Subject " + subject + "  Message: " + body + " Error: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the given token unchanged, a newly fetched token, or null when authentication
        /// fails.
        /// </summary>
        public string GetAccessToken(string accessToken, string ralsazoCNPJ)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                var authResult = marvinApi.Auth(ralsazoCNPJ);
                if (!authResult.Success)
                    return null;

                accessToken = authResult.Result;
            }

            return accessToken;
        }

        /// <summary>
        /// A Notvalid PartnerID means no stored record, so the gateway ID and Active true are set
        /// in memory; Config is always non-null for callers reading Optin, and nothing is saved
        /// here.
        /// </summary>
        CompanyPartnerConfigEx<MarvinCompanyConfig> GetCompanyConfig()
        {
            var companyConfig = partnersBusiness.CompanyPartnerConfigGetEx<MarvinCompanyConfig>(PartnersEnum.Marvin);
            if (companyConfig.PartnerID == PartnersEnum.Notvalid)
            {
                companyConfig.PartnerID = PartnersEnum.Marvin;
                companyConfig.Active = true;
            }

            if (companyConfig.Config == null)
                companyConfig.Config = new MarvinCompanyConfig();

            return companyConfig;
        }

        /// <summary>
        /// Returns null for a null or successful result; otherwise the error message, followed by
        /// the exception message when there is one.
        /// </summary>
        string FailedServiceResultToString(ServiceResult result)
        {
            if (result == null ||result.Success)
                return null;
            if (result.Exception != null)
                return result.ErrorMessage + " EXCEPTION: " + result.Exception.Message;

            return result.ErrorMessage;
        }
    }
}
