/*
 * Integrates one client installation with the Brinks partner services. It opens a correspondent
 * account, recharges mobile phones, queries and pays billets, and refers natural persons. An
 * account request first completes the request's address and opening date from the company record
 * and a CNPJ lookup. It then saves the request to the company's partner config, sends a
 * pre-registration, and emails a generated PDF contract with the stored documents attached. The
 * billet and person calls authenticate first and pass the returned token to the real call. Each
 * successful partner call is recorded as a PartnerTransaction, and the two static configs are
 * shared by every instance.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using RalsaZo.Business.General;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Models.Marketplace;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Marketplace;
using RalsaZo.Models.Financial;
using System.Reflection;
using Company = RalsaZo.Models.Partners.Brinks.Company;

namespace RalsaZo.Business.Partners.Brinks
{
    using PaymentCondition = RalsaZo.Models.Financial.PaymentCondition;
    using Carrier = RalsaZo.Models.Partners.Brinks.Carrier;
    /// <summary>
    /// One instance serves the installation given by installAttributes. Account data lives in the
    /// company partner config, which _partnersBusiness reads and writes through
    /// BrinksCompanyPartnerHelper.
    /// </summary>
    public class BrinksBusiness
    {
        /// <summary>
        /// Recharge config, static and shared by every instance. It is loaded by the first
        /// constructor that finds it null and then passed on each phone recharge call.
        /// </summary>
        static BrinksAPIConfig brinksMateraConfig;
        /// <summary>
        /// General Brinks config, static like the recharge config. It is handed once to the
        /// BrinksApiClient built in the constructor.
        /// </summary>
        static BrinksAPIConfig brinksConfig;
        private RalsaZo.Models.Common.InstallAttributes installAttributes;
        private ILogger logger;
        private readonly PartnersBusiness _partnersBusiness;
        private readonly IBrinksMateraApiClient brinksMateraApiClient;
        private readonly IBrinksApiClient brinksApiClient;
        private readonly BrinksMateraRegistrationApiClient brinksMateraRegistrationApiClient;
        /// <summary>
        /// Stored as the EcfAlias of the payment type that CreatePaymentType builds or updates.
        /// </summary>
        private const string bankingPaymentTypeAlias = "BRINKS-PIX";


        /// <summary>
        /// S3 location used for every upload and download of the contract and the company documents
        /// in SendEmail.
        /// </summary>
        private AmazonHelper.S3Places BrinksS3Place = AmazonHelper.S3Places.Brinks;

        /// <summary>
        /// When partnersBusiness is null, a PartnersBusiness is built from the same
        /// installAttributes and logger.
        /// </summary>
        public BrinksBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, ILogger logger, PartnersBusiness partnersBusiness = null)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            _partnersBusiness = partnersBusiness ?? new PartnersBusiness(installAttributes, logger);

            // The configs are static and loaded only while null. Whichever instance loads them
            // first fixes the values that every later instance uses, whatever its
            // installAttributes.
            brinksMateraConfig = brinksMateraConfig ?? BrinksCompanyPartnerHelper.GetBrinksMateraRechargeConfig(_partnersBusiness);
            brinksConfig = brinksConfig ?? BrinksCompanyPartnerHelper.GetBrinksConfig(_partnersBusiness);

            // Only BrinksApiClient receives its config at construction. The recharge and
            // registration clients get their config on each call.
            brinksMateraApiClient = new BrinksMateraApiClient(logger);
            brinksApiClient = new BrinksApiClient(brinksConfig, logger);
            brinksMateraRegistrationApiClient = new BrinksMateraRegistrationApiClient(logger);
        }

        /// <summary>
        /// Get Brinks Account
        /// </summary>
        /// <returns></returns>
        public Company GetBrinksAccount()
        {
            // Reads the stored account record, the same one that RequestBrinksAccount and
            // SaveCompanyAccountKeys write.
            return BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);
        }

        /// <summary>
        /// Performs a Brinks Account Request
        /// </summary>
        /// <param name="brinksAccountRequest"></param>
        /// <param name="clientIP"></param>
        /// <param name="emailTo"></param>
        /// <returns></returns>
        public ServiceResult<Company> RequestBrinksAccount(Company brinksAccountRequest, string clientIP, string emailTo = null)
        {
            // The full company record is needed for its addresses and also for the CNPJ and name
            // printed in the contract and the email.
            var dataAccess = new CompanyDataAccess(installAttributes, logger);
            var company = dataAccess.GetFull();

            // Picks the default billing address first, otherwise the first address. With no
            // address at all, the method fails before anything is saved or sent.
            var companyAddress = company.Addresses.FirstOrDefault(x => x.IsDefaultBillingAddress);
            if (companyAddress == null)
                companyAddress = company.Addresses.FirstOrDefault();

            if (companyAddress == null)
                return ServiceResult<Company>.BuildFail("Não tem um endereço cadastrado");

            // A blank request address triggers copying of every address field from the company
            // address. Number, complement and the other fields are replaced too, even if the
            // caller filled them.
            if (String.IsNullOrWhiteSpace(brinksAccountRequest.Address) && companyAddress != null)
            {
                brinksAccountRequest.Address = companyAddress.Address;
                brinksAccountRequest.Number = companyAddress.Number;
                brinksAccountRequest.Complement = companyAddress.Complement;
                brinksAccountRequest.District = companyAddress.Quarter;
                brinksAccountRequest.City = companyAddress.City;
                brinksAccountRequest.State = companyAddress.State;
                brinksAccountRequest.ZipCode = companyAddress.ZipCode;
            }

            //Only search in Receita Federal if the opening date is not filled
            if (!brinksAccountRequest.OpeningDate.HasValue || brinksAccountRequest.OpeningDate.Value.Year < 1800)
            {
                //Preenche os dados faltantes
                try
                {
                    var cnpjService = new CnpjServiceBusiness(logger);
                    // The lookup result fills only fields that are null, because ?? does not treat
                    // an empty string as missing. The opening date, however, is always taken from
                    // the lookup.
                    var registerInfo = cnpjService.FillRegisterLead(brinksAccountRequest.CNPJ, false);
                    //Check if user filled the data manually
                    brinksAccountRequest.OpeningDate = registerInfo.Since;
                    brinksAccountRequest.Address = brinksAccountRequest.Address ?? registerInfo.StreetName;
                    brinksAccountRequest.Number = brinksAccountRequest.Number ?? registerInfo.StreetNumber;
                    brinksAccountRequest.Complement = brinksAccountRequest.Complement ?? registerInfo.AddressComplement;
                    brinksAccountRequest.District = brinksAccountRequest.District ?? registerInfo.Quarter;
                    brinksAccountRequest.City = brinksAccountRequest.City ?? registerInfo.City;
                    brinksAccountRequest.State = brinksAccountRequest.State ?? registerInfo.StateUF;
                    brinksAccountRequest.ZipCode = brinksAccountRequest.ZipCode ?? registerInfo.ZipCode;

                }
                catch (Exception)
                {
                    // On lookup failure the request is still saved, so the user's input is kept.
                    // The method then returns a failure without pre-registering or emailing.
                    BrinksCompanyPartnerHelper.SaveAccountToCompanyConfig(_partnersBusiness, brinksAccountRequest);
                    return ServiceResult<Company>.BuildFail("Ocorreu um erro na consulta do CNPJ na Receita Federal. Por favor, tente novamente em alguns minutos.");
                }
            }

            // Persists the completed request before any external call, so the saved data survives
            // a later failure.
            BrinksCompanyPartnerHelper.SaveAccountToCompanyConfig(_partnersBusiness, brinksAccountRequest);
            //Envia a pré-inscrição
            brinksAccountRequest.EmailTimeStamp = DateTime.Now;
            SendAccountPreRegistration(brinksAccountRequest);

            // With no explicit recipient, EmailTo is taken from a freshly read Brinks config
            // rather than the static field.
            if (String.IsNullOrEmpty(emailTo))
            {
                emailTo = BrinksCompanyPartnerHelper.GetBrinksConfig(_partnersBusiness).EmailTo;
            }
            if (String.IsNullOrEmpty(emailTo))
            {
                // When this failure returns, the request is already saved and the pre-registration
                // already attempted.
                return ServiceResult<Company>.BuildFail("Não tem endereço de e-mail cadastrado (PartnerConfig)");
            }

            //Envia o e-mail
            var response = SendEmail(company, companyAddress, emailTo, brinksAccountRequest, brinksAccountRequest.ArticleOfAssociationFileName, brinksAccountRequest.StatutoryAgentDocumentFileName, brinksAccountRequest.CNPJ.GetNumericCharacters(), clientIP);

            // The request is saved again whatever the email result. The CNPJ digits passed to
            // SendEmail become the suffix of the attached document file names.
            BrinksCompanyPartnerHelper.SaveAccountToCompanyConfig(_partnersBusiness, brinksAccountRequest);

            if (response.Success)
                return ServiceResult<Company>.BuildSuccess(brinksAccountRequest);
            else
                return ServiceResult<Company>.BuildFail(response);

        }

        /// <summary>
        /// Saves Brinks Company Account Keys
        /// </summary>
        /// <param name="accountHolderId"></param>
        /// <param name="accountId"></param>
        /// <param name="accountRequestStatus"></param>
        /// <returns></returns>
        public Company SaveCompanyAccountKeys(string accountHolderId, string accountId, AccountRequestStatus accountRequestStatus = AccountRequestStatus.Approved)
        {
            // A null accountHolderId or accountId keeps the stored value, but the status is always
            // overwritten. For example, (null, "A1") keeps the holder id, sets the account id to
            // A1 and marks the account Approved.
            var brinksAccount = BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);
            brinksAccount.AccountHolderId = accountHolderId ?? brinksAccount.AccountHolderId;
            brinksAccount.AccountId = accountId ?? brinksAccount.AccountId;
            brinksAccount.AccountRequestStatus = accountRequestStatus;

            BrinksCompanyPartnerHelper.SaveAccountToCompanyConfig(_partnersBusiness, brinksAccount);

            return brinksAccount;
        }

        #region Payment Type

        /// <summary>
        /// Acts as an upsert keyed on PartnerID. An existing Brinks payment type is updated with
        /// the fixed values below instead of a second one being created, and it is then saved once.
        /// </summary>
        private void CreatePaymentType()
        {
            var paymentTypeBusiness = new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger);
            var paymentType = paymentTypeBusiness.ListAll().FirstOrDefault(currentPaymentType => currentPaymentType.PartnerID == RalsaZo.Models.Partners.PartnersEnum.Brinks);

            //We dont have a payment type, so we need to create one
            if (paymentType == null)
                paymentType = new RalsaZo.Models.Financial.PaymentType();

            paymentType.IsPdv = true;
            paymentType.Name = "PIX Brinks";
            paymentType.Order = 0;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = bankingPaymentTypeAlias;
            paymentType.Code = "99";
            paymentType.IsOnline = true;
            paymentType.Active = true;
            paymentType.PartnerID = RalsaZo.Models.Partners.PartnersEnum.Brinks;

            // A new PaymentType may have no list, and SetPaymentCondition adds to it directly.
            if (paymentType.PaymentConditions == null)
                paymentType.PaymentConditions = new List<PaymentCondition>();

            SetPaymentCondition(paymentType);

            paymentTypeBusiness.Save(paymentType);
        }

        private void SetPaymentCondition(PaymentType paymentType)
        {
            // Accepts either spelling of the condition name. A match is updated in place and the
            // method returns; otherwise a new condition with the same settings is added.
            var paymentCondition = paymentType.PaymentConditions.FirstOrDefault(c => c.Name == "QR Code" || c.Name == "(QR Code)");
            if (paymentCondition != null)
            {
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                // One installment with zero interval and receive days, usable for sales only.
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 0;
                paymentCondition.ReceiveDays = 0;
                return;
            }

            paymentType.PaymentConditions.Add(new PaymentCondition
            {
                Name = "QR Code",
                IsActiveSale = true,
                IsCashCondition = false,
                IsPreDefined = true,
                IsActivePurchase = false,
                InstallmentsQuantity = 1,
                IntervalFirstDay = 0,
                ReceiveDays = 0
            });
        }
        #endregion

        #region  Phone Recharge

        /// <summary>
        /// Gets the phone recharge providers list
        /// </summary>
        /// <returns></returns>
        public ServiceResult<List<Carrier>> GetCarrierList(string country, string areaCode)
        {
            // Forwards the static recharge config and returns the client's result unchanged.
            return brinksMateraApiClient.RetrieveCarrierList(country, areaCode, brinksMateraConfig);
        }

        /// <summary>
        /// Gets the recharge values list
        /// </summary>
        /// <returns></returns>
        public ServiceResult<List<CarrierValue>> GetCarrierValuesList(string country, string areaCode, string carrierId)
        {
            return brinksMateraApiClient.CarrierValuesList(country, areaCode, carrierId, brinksMateraConfig);
        }

        /// <summary>
        /// Recharge a cellphone number
        /// </summary>
        /// <returns></returns>
        public ServiceResult<MobilePhoneRechargeData> RechargeMobilePhoneNumber(string country, string phoneNumber, decimal totalAmount, string carrierId, bool performDebit)
        {
            try
            {
                // A new GUID per recharge is sent to Brinks as our identifier and later stored as
                // the transaction's TransactionID.
                Guid ourIdentifier = Guid.NewGuid();
                string internalIdentifier = ourIdentifier.ToString();
                string jsonBrinksResponse;
                var brinksAccountRequest = BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);

                // The account id comes from the stored account config. The raw JSON reply is
                // captured through out so it can be saved with the transaction.
                var response = brinksMateraApiClient.RechargeMobilePhoneNumber(brinksAccountRequest.AccountId, country, phoneNumber, totalAmount, carrierId, internalIdentifier, performDebit, brinksMateraConfig, out jsonBrinksResponse);

                // A failed recharge is returned as a failure and no transaction is recorded.
                if (!response.Success)
                    return ServiceResult<MobilePhoneRechargeData>.BuildFail(response);

                var phoneRechargeData = response.Result;

                // The Brinks transactionId becomes the external reference. The description carries
                // the phone, amount, authentication code and account id.
                SavePartnerTransaction(
                    phoneRechargeData.transactionId,
                    internalIdentifier,
                    jsonBrinksResponse,
                    $"Recarga de Celular: Data: {DateTime.Now.ToString("yyyy-MM-dd HH:mm ")} {phoneNumber}  Valor: {totalAmount} authentication: {phoneRechargeData.authenticationCode}  accountId: {brinksAccountRequest.AccountId}",
                    PartnerTransactionType.Brinks_Phone_Recharge);

                return ServiceResult<MobilePhoneRechargeData>.BuildSuccess(phoneRechargeData);
            }
            catch (Exception ex)
            {
                // Every exception, including one raised while saving the transaction after a
                // successful recharge, is logged and replaced by a new Exception with a fixed
                // message. Callers therefore get a throw, not a failed ServiceResult.
                logger.WriteError(ex, "RechargeMobilePhoneNumber failed.", ex.Message, MethodInfo.GetCurrentMethod());
                throw new Exception("Recarga momentaneamente indisponível. Por favor, tente novamente mais tarde.");
            }
        }
        #endregion

        #region  Brinks Billet Api Fábrica

        /// <summary>
        /// Gets a Brinks billet data
        /// </summary>
        /// <param name="brinksBilletCode"> Código boleto ou código de barras</param>
        /// <returns></returns>
        public ServiceResult<BrinksBilletDataDetail> GetBrinksBilletData(string brinksBilletCode)
        {
            var brinksAccountRequest = BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);
            // Each billet call first authenticates with the stored account id and CNPJ.
            // authResponse.Result is the token passed to the following request.
            var authResponse = brinksApiClient.Auth(brinksAccountRequest.AccountId, brinksAccountRequest.CNPJ);
            if (!authResponse.Success)
                return ServiceResult<BrinksBilletDataDetail>.BuildFail(authResponse);

            string jsonBrinksResponse;
            // The query is made for today's date and the company CNPJ.
            var response = brinksApiClient.GetBrinksBilletData(brinksBilletCode, DateTime.Today, brinksAccountRequest.CNPJ, authResponse.Result, out jsonBrinksResponse);
            if (!response.Success)
                return ServiceResult<BrinksBilletDataDetail>.BuildFail(response);

            // Mapping happens before saving so that the computed totalValue can appear in the
            // transaction description.
            var data = BuildBrinksBilletDataDetail(response.Result);

            // Our identifier is the billet code plus the current time, so repeated queries of one
            // billet are stored as separate entries.
            SavePartnerTransaction(
                response.Result.idPayment,
                $"{brinksBilletCode} {DateTime.Now}",
                jsonBrinksResponse,
                $"Consulta BrinksBillet: Data: {DateTime.Now.ToString("yyyy-MM-dd HH:mm ")} {brinksBilletCode}  Valor: {data.totalValue} CreatedAt: {response.Result.createdAt} accountId: {brinksAccountRequest.AccountId}",
                PartnerTransactionType.Brinks_Billet_Query);

            return ServiceResult<BrinksBilletDataDetail>.BuildSuccess(data);
        }

        /// <summary>
        /// Authenticates the same way as the query, then requests payment of paymentId for
        /// paymentValue on behalf of finalPayer. The query maps Brinks' idPayment to paymentId for
        /// this later call.
        /// </summary>
        public ServiceResult<BrinksBilletPaymentDetail> RequestBrinksBilletPaymentViaFabrica(string paymentId, decimal paymentValue, BrinksPaymentPersonIdentification finalPayer)
        {
            var brinksAccountRequest = BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);
            var authResponse = brinksApiClient.Auth(brinksAccountRequest.AccountId, brinksAccountRequest.CNPJ);
            if (!authResponse.Success)
                return ServiceResult<BrinksBilletPaymentDetail>.BuildFail(authResponse);

            string jsonBrinksResponse;
            var response = brinksApiClient.RequestPayment(paymentId, paymentValue, finalPayer, authResponse.Result, out jsonBrinksResponse);
            if (!response.Success)
                return ServiceResult<BrinksBilletPaymentDetail>.BuildFail(response);

            // The description records both the value paid and the document total from the reply.
            var data = BuildBrinksBilletPaymentDetail(response.Result);

            SavePartnerTransaction(
                response.Result.idPayment,
                $"{paymentId} {DateTime.Now}",
                jsonBrinksResponse,
                $"Pagamento BrinksBillet: Data: {DateTime.Now.ToString("yyyy-MM-dd HH:mm ")} Valor pago: {paymentValue}   Valor: {data.totalValue} CreatedAt: {response.Result.createdAt} accountId: {brinksAccountRequest.AccountId}",
                PartnerTransactionType.Brinks_Billet_Payment);

            return ServiceResult<BrinksBilletPaymentDetail>.BuildSuccess(data);
        }

        /// <summary>
        /// Non-utility billets take the total from nominalValue + addedValue - deductedValue. For
        /// example, 100 + 5 - 2 gives 103. Utility billets use the reply's totalValue as both
        /// principal and total, and mark the billet as concessionary.
        /// </summary>
        private BrinksBilletDataDetail BuildBrinksBilletDataDetail(BrinksFabricaPaymentResponse brinksResponse)
        {
            var brinksBilletResponse = new BrinksBilletDataDetail();
            //Return the brinks identifier to confirm the payment later
            brinksBilletResponse.paymentId = brinksResponse.idPayment;
            brinksBilletResponse.brinksBilletCode = brinksResponse.code;
            //Billet Fine ou Concessionary fine
            brinksBilletResponse.fine = 0;

            if (brinksResponse.responseConsult.paymentType != "UTILITY")
            {
                //Información bancaria
                brinksBilletResponse.dueDate = brinksResponse.responseConsult.dueDate;
                brinksBilletResponse.brinksBilletPrincipalAmount = brinksResponse.responseConsult.nominalValue;
                brinksBilletResponse.interest = brinksResponse.responseConsult.addedValue;
                brinksBilletResponse.discount = brinksResponse.responseConsult.deductedValue;
                brinksBilletResponse.totalValue = brinksResponse.responseConsult.nominalValue + brinksResponse.responseConsult.addedValue - brinksResponse.responseConsult.deductedValue;
                // A missing partialPayment block means no partial payment, with minimum and
                // maximum both 0.
                brinksBilletResponse.partialPaymentAllowed = brinksResponse.responseConsult.partialPayment?.accept ?? false;
                brinksBilletResponse.minimumAmount = brinksResponse.responseConsult.partialPayment?.min ?? 0;
                brinksBilletResponse.maximumAmount = brinksResponse.responseConsult.partialPayment?.max ?? 0;
                brinksBilletResponse.beneficiaryName = brinksResponse.responseConsult.beneficiary.name;
            }
            else
            {
                //Información de servicios
                brinksBilletResponse.interest = 0;
                brinksBilletResponse.discount = 0;
                brinksBilletResponse.partialPaymentAllowed = false;
                brinksBilletResponse.minimumAmount = 0;
                brinksBilletResponse.maximumAmount = 0;

                if (brinksResponse.responseConsult.paymentType == "UTILITY")
                {
                    brinksBilletResponse.dueDate = brinksResponse.responseConsult?.dueDate;
                    brinksBilletResponse.brinksBilletPrincipalAmount = brinksResponse.responseConsult.totalValue;
                    brinksBilletResponse.totalValue = brinksResponse.responseConsult.totalValue;
                    // Utility bills name the concessionary as beneficiary instead of a bank
                    // beneficiary.
                    brinksBilletResponse.beneficiaryName = brinksResponse.responseConsult.concessionary.name;
                    brinksBilletResponse.isConcessionary = true;
                }
            }


            return brinksBilletResponse;
        }

        /// <summary>
        /// Every field tolerates a missing responsePayment. The due date then falls back to
        /// paymentDate, the principal to paymentValue, amounts to 0 and texts to null. Names fall
        /// back from beneficiary to concessionary and from payer to finalPayer.
        /// </summary>
        private BrinksBilletPaymentDetail BuildBrinksBilletPaymentDetail(BrinksFabricaPaymentConfirmationResponse brinksPaymentResponse)
        {
            var brinksPaymentResponseDetail = new BrinksBilletPaymentDetail()
            {
                paymentId = brinksPaymentResponse.idPayment,
                brinksBilletCode = brinksPaymentResponse.code,
                //Vigencia
                dueDate = brinksPaymentResponse.responsePayment?.dueDate ?? brinksPaymentResponse.paymentDate,
                //Valor Nominal
                brinksBilletPrincipalAmount = brinksPaymentResponse.responsePayment?.nominalValue ?? brinksPaymentResponse.paymentValue,
                //Acréscimo
                interest = brinksPaymentResponse.responsePayment?.addedValue ?? 0,
                //Multa
                fine = 0,
                //Desconto
                discount = brinksPaymentResponse.responsePayment?.deductedValue ?? 0,
                //Valor do documento
                totalValue = brinksPaymentResponse.responsePayment?.totalValue ?? 0,
                transactionValue = brinksPaymentResponse.responsePayment?.transaction?.value ?? 0,
                transactionCode = brinksPaymentResponse.responsePayment?.transaction?.code,
                paymentTimestamp = brinksPaymentResponse.responsePayment?.transaction?.date,
                beneficiaryName = brinksPaymentResponse.responsePayment?.beneficiary?.name ?? brinksPaymentResponse.responsePayment?.concessionary?.name,
                payerName = brinksPaymentResponse.responsePayment?.payer?.name ?? brinksPaymentResponse.responsePayment?.finalPayer?.name,
                paymentDate = brinksPaymentResponse.paymentDate
            };

            return brinksPaymentResponseDetail;
        }
        #endregion

        #region Natural Person Registration

        /// <summary>
        /// Authenticates, sends the referral with the consent flags, and records it only when
        /// Brinks accepts it. Failures are wrapped as a plain ServiceResult.
        /// </summary>
        public ServiceResult RequestNaturalPersonRegistration(BrinksNaturalPersonIndication personIndication)
        {
            var brinksAccount = BrinksCompanyPartnerHelper.GetAccountFromCompanyConfig(_partnersBusiness);

            var authResponse = brinksApiClient.Auth(brinksAccount.AccountId, brinksAccount.CNPJ);
            if (!authResponse.Success)
                return new ServiceResult(authResponse);

            string jsonBrinksResponse;
            var response = brinksApiClient.RequestNaturalPersonRegistration(personIndication.ClientCPF, personIndication.ClientEmail, personIndication.ClientName, personIndication.ClientPhoneNumber, personIndication.EmailAllowed, personIndication.SmsAllowed, authResponse.Result, out jsonBrinksResponse);
            if (!response.Success)
                return new ServiceResult(response);

            // No identifier from the reply is used, so ClientId plus the current time serves as
            // both TransactionID and external reference.
            string ourIdentifier = $"{installAttributes.ClientId}-{DateTime.Now}";

            SavePartnerTransaction(
                ourIdentifier,
                ourIdentifier,
                jsonBrinksResponse,
                $"Indicação para abertura de conta {DateTime.Now.ToString("yyyy-MM-dd HH:mm ")} ClientName: {personIndication.ClientName}   ClientDocument: {personIndication.ClientCPF} flagEmail: {personIndication.EmailAllowed} flagSms: {personIndication.SmsAllowed}",
                PartnerTransactionType.Brinks_Natural_Person_Registration);

            return ServiceResult.BuildSuccess();
        }
        #endregion

        /// <summary>
        /// Send the account pre-registration request
        /// </summary>
        /// <param name="brinksAccountRequest"></param>
        /// <returns></returns>
        private ServiceResult SendAccountPreRegistration(Company brinksAccountRequest)
        {
            try
            {
                // The registration client has its own authentication config. Its access_token is
                // required by the pre-registration call below.
                var authenticationResponse = this.brinksMateraRegistrationApiClient.AuthAccountPreRegistration(BrinksCompanyPartnerHelper.GetBrinksMateraAuthenticationConfig(_partnersBusiness));
                // A null or failed authentication result is returned as is, so the caller can
                // receive null.
                if (authenticationResponse == null || !authenticationResponse.Success)
                    return authenticationResponse;

                // The client id is the internal identifier sent with the pre-registration.
                var internalIdentifier = $"{installAttributes.ClientId}";

                string jsonBrinksResponse;
                var preRegistrationResponse = this.brinksMateraRegistrationApiClient.AccountPreRegistration(brinksAccountRequest, internalIdentifier, BrinksCompanyPartnerHelper.GetBrinksMateraConfig(_partnersBusiness), authenticationResponse.Result.access_token, out jsonBrinksResponse);
                if (preRegistrationResponse == null || !preRegistrationResponse.Success)
                    return preRegistrationResponse;

                //Guarda log do envio
                if (preRegistrationResponse != null && preRegistrationResponse.Success)
                {
                    // The external reference is the identifier echoed back in the reply's data.
                    SavePartnerTransaction(
                        preRegistrationResponse.Result.data.internalIdentifier,
                        internalIdentifier,
                        jsonBrinksResponse,
                        $"Account Pre Registration: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} {brinksAccountRequest}",
                        PartnerTransactionType.Brinks_Pre_Registration);
                }

                return preRegistrationResponse;
            }
            catch (Exception ex)
            {
                // Serialization for the log is attempted separately and its errors are swallowed,
                // so the original error is always logged. The method then returns a failure
                // instead of throwing.
                string brinksAccountRequestAsJson = "";
                try
                {
                    brinksAccountRequestAsJson = JsonHelper.Serialize(brinksAccountRequest);
                }
                catch (Exception) { }

                logger.WriteError(ex, "Error SendAccountPreRegistration", "brinksAccountRequest: " + brinksAccountRequestAsJson + "  Error Message: " + ex.Message, MethodInfo.GetCurrentMethod());
                return ServiceResult.BuildFail("Erro no envio do cadastro do cliente", ex);
            }
        }

        /// <summary>
        /// Sends the account configuration email
        /// </summary>
        /// <param name="brinksAccountRequest"></param>
        /// <param name="company"></param>
        /// <param name="companyAddress"></param>
        /// <param name="emailTo"></param>
        /// <param name="articleOfAssociationFileName"></param>
        /// <param name="statutoryAgentDocumentFileName"></param>
        /// <param name="fileNameComplementaryText"></param>
        /// <returns></returns>
        private ServiceResult SendEmail(RalsaZo.Models.Person.Company company, CompanyAddress companyAddress, string emailTo, Company brinksAccountRequest, string articleOfAssociationFileName, string statutoryAgentDocumentFileName, string fileNameComplementaryText, string clientIP)
        {
            // These configured keys name the terms PDFs in S3 and are reused unchanged as the
            // attachment names.
            var brinksContitionsTermKey = Library.Configuration.GetString("Brinks:GeneralConditionsPDF");
            var brinksContitionsDraftTermeKey = Library.Configuration.GetString("Brinks:GeneralConditionsDraftPDF");

            var brinksContractFileName = "TermoDeAdesao.pdf";
            var articleOfAssociationFile = $"ContratoSocial-{fileNameComplementaryText}.pdf";
            var statutoryAgentDocumentFile = $"DocumentoRepresentante-{fileNameComplementaryText}.pdf";
            // The representative's cellphone fills both the phone and the cellphone placeholders.
            // The representative's name fills the contact, representative and partner names, and
            // the partner job is fixed.
            var responseContract = BuildStatementOfAcceptance(company, companyAddress, brinksAccountRequest.RepresentativeName, brinksAccountRequest.RepresentativeCelular, brinksAccountRequest.RepresentativeCelular, brinksAccountRequest.RepresentativeEmail, brinksAccountRequest.RepresentativeName, brinksAccountRequest.RepresentativeEmail, brinksAccountRequest.RepresentativeName, "Representante legal", clientIP);
            if (!responseContract.Success)
                return responseContract;

            var responseBytes = responseContract.Result;
            // The SHA-256 digest of the exact PDF bytes is printed in hex in the email body, which
            // ties the text to the attached contract.
            byte[] hashBytes = SHA256.Create().ComputeHash(responseBytes);

            //Upload to AWS
            AmazonHelper.UploadByteArray(BrinksS3Place, installAttributes.ClientId, brinksContractFileName, responseBytes, logger);

            // The other four attachments are downloaded from the same S3 place and client folder.
            // The company documents use the file names stored in the request.
            List<Attachment> attachments = new List<Attachment>
            {
                new Attachment(new MemoryStream(responseBytes), brinksContractFileName),
                new Attachment(new MemoryStream(AmazonHelper.DownloadByteArray(BrinksS3Place, installAttributes.ClientId, articleOfAssociationFileName, logger)), articleOfAssociationFile),
                new Attachment(new MemoryStream(AmazonHelper.DownloadByteArray(BrinksS3Place, installAttributes.ClientId, statutoryAgentDocumentFileName, logger)), statutoryAgentDocumentFile),
                new Attachment(new MemoryStream(AmazonHelper.DownloadByteArray(BrinksS3Place, installAttributes.ClientId, brinksContitionsTermKey, logger)), brinksContitionsTermKey),
                new Attachment(new MemoryStream(AmazonHelper.DownloadByteArray(BrinksS3Place, installAttributes.ClientId, brinksContitionsDraftTermeKey, logger)), brinksContitionsDraftTermeKey)
            };

            // The message embeds the hash and the client IP that also appear in the signed
            // contract.
            string sendMailMessage = BuildMailMessage(company, companyAddress, brinksAccountRequest, hashBytes, "SHA256", clientIP);

            // Recipients are the configured addresses plus the representative's email. This call
            // is outside any try, so a malformed address throws to the caller.
            return SendEmail(BuildMailList(emailTo, brinksAccountRequest.RepresentativeEmail),
                attachments,
                sendMailMessage);
        }

        /// <summary>
        /// Create the email e  message
        /// </summary>
        /// <param name="brinksAccountRequest"></param>
        /// <param name="company"></param>
        /// <param name="companyAddress"></param>
        /// <returns></returns>
        private string BuildMailMessage(RalsaZo.Models.Person.Company company, CompanyAddress companyAddress, Company brinksAccountRequest, byte[] statementOfAcceptanteHash, string hashType, string clientIP)
        {
            // Address lines come from the company record, not from the request's address fields. A
            // missing opening date prints as an empty value.
            StringBuilder message = new StringBuilder();
            message.AppendLine("Bem vindo a Brinks Pay Rede!");
            message.AppendLine();
            message.AppendLine("Recebemos sua solicitação para prestação de serviço de correspondente bancário.");
            message.AppendLine();
            message.AppendLine("Em breve entraremos em contato para a finalização do seu cadastro.");
            message.AppendLine();
            message.AppendLine();
            message.Append("CNPJ: ");
            message.AppendLine(company.CNPJ);
            message.Append("Empresa: ");
            message.AppendLine(company.Name);
            message.Append("Nome Fantasia: ");
            message.AppendLine(brinksAccountRequest.TradeName);
            message.Append("Data de Abertura: ");
            message.AppendLine(brinksAccountRequest.OpeningDate?.ToString("dd/MM/yyyy") ?? "");
            message.Append("Endereço: ");
            message.AppendLine(companyAddress.Address);
            message.Append("Número: ");
            message.AppendLine(companyAddress.Number);
            message.Append("Complemento: ");
            message.AppendLine(companyAddress.Complement);
            message.Append("Bairro: ");
            message.AppendLine(companyAddress.District);
            message.Append("Cidade: ");
            message.AppendLine(companyAddress.City);
            message.Append("Estado: ");
            message.AppendLine(companyAddress.State);
            message.Append("CEP: ");
            message.AppendLine(companyAddress.ZipCode);
            message.Append("Representante: ");
            message.AppendLine(brinksAccountRequest.RepresentativeName);
            message.Append("CPF: ");
            message.AppendLine(brinksAccountRequest.RepresentativeCPF);
            message.Append("E-mail: ");
            message.AppendLine(brinksAccountRequest.RepresentativeEmail);
            message.Append("Como você conheceu a Brink’s Pay? ");
            message.AppendLine(brinksAccountRequest.HowKnowBrinks);
            message.AppendLine();
            message.Append("Hash (");
            message.Append(hashType);
            message.Append("): ");
            message.AppendLine(CryptographyHelper.ConvertByteArrayToStrHex(statementOfAcceptanteHash));
            message.Append("O IP registrado desta solicitação: ");
            message.AppendLine(clientIP);

            return message.ToString();
        }

        /// <summary>
        /// Build the mailing list
        /// </summary>
        /// <param name="emailTo"></param>
        /// <returns></returns>
        private List<System.Net.Mail.MailAddress> BuildMailList(string emailTo, string extraEmail = null)
        {
            List<MailAddress> mailToList = new List<MailAddress>();
            // Entries are split on ';' and blank entries are skipped, so three entries with an
            // empty middle one yield two addresses. Each MailAddress constructor throws on an
            // invalid address.
            emailTo.Split(';').ToList().ForEach(e =>
            {
                if (!String.IsNullOrWhiteSpace(e))
                    mailToList.Add(new MailAddress(e));
            });

            // The extra address is added only when it is not blank.
            if (!String.IsNullOrWhiteSpace(extraEmail))
                mailToList.Add(new MailAddress(extraEmail));

            return mailToList;
        }

        /// <summary>
        /// Builds the statement of acceptance PDF
        /// </summary>
        /// <returns></returns>
        private ServiceResult<byte[]> BuildStatementOfAcceptance(RalsaZo.Models.Person.Company company, CompanyAddress companyAddress, string contactName, string contactCellphone, string contactPhone, string contactEmail, string representativeName, string representativeEmail, string partnerName, string partnerJob, string clientIP)
        {
            var today = DateTime.Today;

            // The template is chosen by SourceId, and each bracketed placeholder is replaced with
            // plain string.Replace. A null value removes its placeholder. Day, month and year come
            // from today's date, while the signature stamp uses the current time.
            var html = Utils.Application.GetHtmlTemplate("brinks/Contrato.html", installAttributes.SourceId) //the param "installAttributes.SourceId" is used to get the correct template (according to project).
                                        .Replace("[CompanyOfficialName]", company.Name)
                                        .Replace("[CompanyCnpj]", company.CNPJ)
                                        .Replace("[CompanyAddress]", companyAddress.Address + ", " + companyAddress.Number + " " + companyAddress.Complement)
                                        .Replace("[FullCompanyAddress1]", companyAddress.Address + ", " + companyAddress.Number + " " + companyAddress.Complement)
                                        .Replace("[FullCompanyAddress2]", companyAddress.District + " " + companyAddress.City + ", " + companyAddress.State)
                                        .Replace("[FullCompanyAddress3]", companyAddress.ZipCode)
                                        .Replace("[CompanyCep]", companyAddress.ZipCode)
                                        .Replace("[CompanyCity]", companyAddress.City)
                                        .Replace("[CompanyState]", companyAddress.State)
                                        .Replace("[CompanyContactName]", contactName)
                                        .Replace("[CompanyContactPhone]", contactPhone)
                                        .Replace("[CompanyContactCellphone]", contactCellphone)
                                        .Replace("[CompanyContactEmail]", contactEmail)
                                        .Replace("[CompanyPartnerName]", partnerName)
                                        .Replace("[CompanyPartnerJob]", partnerJob)
                                        .Replace("[DAYofMONTH]", today.Day.ToString())
                                        .Replace("[MONTH]", DateUtils.GetMonthFullname(today.Month))
                                        .Replace("[YEAR]", today.Year.ToString())
                                        .Replace("[UserIP]", clientIP)
                                        .Replace("[DateHourSignature]", DateTime.Now.ToString("dd-MM-yyyy HH:mm"));

            // Always reports success. An exception from the PDF conversion propagates to the
            // caller.
            return ServiceResult<byte[]>.BuildSuccess(PDF.HtmlToPdfApi(html));
        }

        /// <summary>
        /// Send the E-mail to the mailing list
        /// </summary>
        /// <param name="sendToList"></param>
        /// <param name="attachments"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private ServiceResult SendEmail(List<MailAddress> sendToList, List<Attachment> attachments, string text)
        {
            try
            {
                // Settings come from app configuration, but the sender is overridden with a fixed
                // no-reply address.
                var emailConfig = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress("noreply@mailer.example");

                //Adding recipients
                sendToList.ForEach(s => emailConfig.ToAddressList.Add(s));
                string emailSubject = "Solicitação de abertura de Conta Brinks - Cliente Ralsazo";

                Application.SendEmail(logger, emailConfig, emailSubject, text, false, attachments);
                return ServiceResult.BuildSuccess();
            }
            catch (Exception ex)
            {
                // Any sending error is logged and returned as a failed result.
                logger.WriteError(ex, "BRINKS Business -- erro no metado SendEmail()");
                return ServiceResult.BuildFail("Não foi possível enviar o e-mail.", ex);
            }
        }

        /// <summary>
        /// ourIdentifier is stored as TransactionID and externalIdentifier as ExternalReference.
        /// The free-text description is stored in TransactionCpfCnpj, and the partner is always
        /// Brinks.
        /// </summary>
        private void SavePartnerTransaction(string externalIdentifier, string ourIdentifier, string jsonResponse, string documentDescription, PartnerTransactionType transactionType)
        {
            var partnerTransaction = new PartnerTransaction();
            partnerTransaction.TransactionID = ourIdentifier;
            partnerTransaction.ExternalReference = externalIdentifier;
            partnerTransaction.PartnerID = RalsaZo.Models.Partners.PartnersEnum.Brinks;

            partnerTransaction.JsonResponse = jsonResponse;
            partnerTransaction.TransactionCpfCnpj = documentDescription;
            partnerTransaction.TransactionType = transactionType;

            // A new PartnerTransactionBusiness is built for each save, using this instance's
            // install attributes.
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);

            partnerTransactionBusiness.Save(partnerTransaction);
        }
    }
}
