/*
 * Wraps a partner banking HTTP API as one synchronous, typed method per remote operation. Each
 * public method names a remote method and passes its request to ApiPost. ApiPost stamps the method
 * name and configured ids on the request, serializes it, archives the JSON text through
 * AmazonHelper, posts it with Basic credentials and deserializes whatever body comes back.
 * Settings are read once in the constructor into fields that every call shares. The Pix methods
 * and CloseAccount send their first attempt to a separate base URL, and any public call answered
 * with 404 is sent once more to the main base URL.
 */
using System;
using RestSharp;
using RalsaZo.Library;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.FitBank
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Once constructed, the instance holds only the settings read in the constructor. Each attempt
    /// builds its own RestClient and RestRequest, so nothing from one call carries over into the
    /// next.
    /// </summary>
    public class FitBankApiClient
    {
        #region Propriedades
        private ILogger logger;

        /// <summary>
        /// This is the base URL for non-Pix calls and for every 404 retry, whichever base the first
        /// attempt used.
        /// </summary>
        private readonly string apiUrl;
        /// <summary>
        /// This base URL is used only for the first attempt of calls that pass urlPix true, which
        /// are the Pix methods and CloseAccount.
        /// </summary>
        private readonly string apiUrlPix;

        /// <summary>
        /// The key and secret are stored as given. GetRestRequest joins and base64-encodes them
        /// again for each attempt.
        /// </summary>
        private readonly string apiKey;
        private readonly string apiSecret;

        private readonly int partnerId;
        private readonly int businessUnitId;
        private readonly int marketplaceId;

        /// <summary>
        /// This is public so callers can branch on the environment. It is fixed for the life of the
        /// instance.
        /// </summary>
        public readonly bool isSandbox;
        #endregion Propriedades

        #region Construtor
        /// <summary>
        /// Every setting is read once here, so configuration changes take effect only when a new
        /// client is created.
        /// </summary>
        public FitBankApiClient(ILogger logger)
        {
            this.logger = logger;

            // GetRestClient joins these URLs to the method with a "/" of its own, so a configured
            // URL that already ends in "/" would produce "//" before the method segment.
            this.apiUrl = Configuration.GetString("FitBank:ApiUrl", null, true);
            this.apiUrlPix = Configuration.GetString("FitBank:ApiUrlPix", null, true);
            this.apiKey = Configuration.GetString("FitBank:ApiKey", null, true);
            this.apiSecret = Configuration.GetString("FitBank:ApiSecret", null, true);

            // The partner and business-unit ids are stamped on every request by FillBaseInfo in
            // ApiPost, so callers never set them.
            partnerId = Configuration.GetInt32("FitBank:PartnerId", 0, true);
            businessUnitId = Configuration.GetInt32("FitBank:BusinessUnitId", 0, true);

            // Used only by BilletGenerate, which overwrites the request's marketplace id with it.
            marketplaceId = Configuration.GetInt32("FitBank:MarketplaceId", 0, true);

            // Sandbox detection is a case-sensitive substring test on the configured ApiUrl. A URL
            // spelled "Sandbox" counts as production. The value is read from configuration a
            // second time, not taken from apiUrl.
            isSandbox = Configuration.GetString("FitBank:ApiUrl", null, true).Contains("sandbox");
        }
        #endregion Construtor

        #region Account
        /// <summary>
        /// The URL segment is the encoded "NewAccount (Company Person)", while the method name in
        /// the body stays "NewAccount". Both must match what the API expects.
        /// </summary>
        public AccountCreateResponse AccountFull(AccountCreateRequest request)
        {
            string apiMethod = "NewAccount";
            string urlMethod = "NewAccount%20(Company%20Person)";

            // Passing urlMethod explicitly stops ApiPost from falling back to the method name. The
            // post therefore goes to "{apiUrl}/%20%20NewAccount%20(Company%20Person)", while
            // FillBaseInfo writes "NewAccount" into the body.
            return ApiPost<AccountCreateRequest, AccountCreateResponse>(request, apiMethod, urlMethod);
        }
        public AccountLimitedResponse AccountCreate(AccountLimitedRequest request)
        {
            string apiMethod = "CompanyLimitedAccount";

            // With only the request and method name, ApiPost uses its defaults: the path equals
            // the method name, the first attempt goes to apiUrl, and a 404 still earns one retry.
            // For example, "CompanyLimitedAccount" posts to
            // "{apiUrl}/%20%20CompanyLimitedAccount".
            return ApiPost<AccountLimitedRequest, AccountLimitedResponse>(request, apiMethod);
        }
        /// <summary>
        /// Uses the same API method as PersonDataPersonInfoChange, with different request and
        /// response types.
        /// </summary>
        public ChangePersonInfoResponse ChangePersonInfo(ChangePersonInfoRequest request)
        {
            string apiMethod = "ChangePersonInfo";

            return ApiPost<ChangePersonInfoRequest, ChangePersonInfoResponse>(request, apiMethod);
        }
        public AccountListResponse AccountList(AccountListRequest request)
        {
            string apiMethod = "GetAccountList";

            return ApiPost<AccountListRequest, AccountListResponse>(request, apiMethod);
        }
        public AccountGetResponse AccountGet(AccountGetRequest request)
        {
            string apiMethod = "GetAccount";

            return ApiPost<AccountGetRequest, AccountGetResponse>(request, apiMethod);
        }
        public AccountEntryListResponse AccountEntryList(AccountEntryListRequest request)
        {
            string apiMethod = "GetAccountEntry";

            return ApiPost<AccountEntryListRequest, AccountEntryListResponse>(request, apiMethod);
        }
        /// <summary>
        /// Sends "CloseAccount" to apiUrl. CloseAccount sends the same method to apiUrlPix.
        /// </summary>
        public AccountCloseResponse AccountClose(AccountCloseRequest request)
        {
            string apiMethod = "CloseAccount";

            return ApiPost<AccountCloseRequest, AccountCloseResponse>(request, apiMethod);
        }
        /// <summary>
        /// AccountEntryList and AccountEntryPaged call different remote methods, GetAccountEntry
        /// and GetAccountEntryPaged. Moving a caller from one to the other also means changing the
        /// request and response types.
        /// </summary>
        public AccountEntryPagedResponse AccountEntryPaged(AccountEntryPagedRequest request)
        {
            string apiMethod = "GetAccountEntryPaged";

            return ApiPost<AccountEntryPagedRequest, AccountEntryPagedResponse>(request, apiMethod);
        }
        public AccountAddressGetResponse AccountAddressGet(AccountAddressGetRequest request)
        {
            string apiMethod = "GetAccountAddress";

            return ApiPost<AccountAddressGetRequest, AccountAddressGetResponse>(request, apiMethod);
        }
        /// <summary>
        /// The remote name "RegisterAddress" does not follow the C# method name, so search for that
        /// string when tracing this call against the API.
        /// </summary>
        public AccountAddressRegisterResponse AccountAddressRegister(AccountAddressRegisterRequest request)
        {
            string apiMethod = "RegisterAddress";

            return ApiPost<AccountAddressRegisterRequest, AccountAddressRegisterResponse>(request, apiMethod);
        }
        public AccountSignerListResponse AccountSignerList(AccountSignerListRequest request)
        {
            string apiMethod = "GetSigners";

            return ApiPost<AccountSignerListRequest, AccountSignerListResponse>(request, apiMethod);
        }
        #endregion Account
        #region User
        public UserCreateResponse UserCreate(UserCreateRequest request)
        {
            string apiMethod = "CreateUser";

            return ApiPost<UserCreateRequest, UserCreateResponse>(request, apiMethod);
        }
        #endregion User
        #region Document
        public DocumentResendResponse DocumentResend(DocumentResendRequest request)
        {
            string apiMethod = "ResendDocuments";

            return ApiPost<DocumentResendRequest, DocumentResendResponse>(request, apiMethod);
        }
        /// <summary>
        /// Reuses the resend request and response types but calls the "SendDocument" method.
        /// </summary>
        public DocumentResendResponse SendDocuments(DocumentResendRequest request)
        {
            string apiMethod = "SendDocument";

            return ApiPost<DocumentResendRequest, DocumentResendResponse>(request, apiMethod);
        }
        public DocumentGetResponse DocumentGet(DocumentGetRequest request)
        {
            string apiMethod = "GetDocument";

            return ApiPost<DocumentGetRequest, DocumentGetResponse>(request, apiMethod);
        }
        #endregion Document
        #region PersonData
        /// <summary>
        /// UpdatePersonData is its own remote method. It is separate from ChangePersonInfo and
        /// GetChangeInfo below, each of which has its own request and response types.
        /// </summary>
        public PersonDataUpdateResponse PersonDataUpdate(PersonDataUpdateRequest request)
        {
            string apiMethod = "UpdatePersonData";

            return ApiPost<PersonDataUpdateRequest, PersonDataUpdateResponse>(request, apiMethod);
        }
        public PersonDataPersonInfoChangeResponse PersonDataPersonInfoChange(PersonDataPersonInfoChangeRequest request)
        {
            string apiMethod = "ChangePersonInfo";

            return ApiPost<PersonDataPersonInfoChangeRequest, PersonDataPersonInfoChangeResponse>(request, apiMethod);
        }
        public PersonDataPersonInfoGetResponse PersonDataPersonInfoGet(PersonDataPersonInfoGetRequest request)
        {
            // The remote method is "GetChangeInfo", a name not built from the C# method name. Like
            // the rest of this region, it goes to apiUrl.
            string apiMethod = "GetChangeInfo";

            return ApiPost<PersonDataPersonInfoGetRequest, PersonDataPersonInfoGetResponse>(request, apiMethod);
        }
        #endregion PersonData
        #region PIX
        #region PixPixKeys
        /// <summary>
        /// All Pix calls pass urlPix true so the first attempt goes to apiUrlPix. The empty
        /// urlMethod means the method name is used as the path.
        /// </summary>
        public PixKeyCreateResponse PixKeyCreate(PixKeyCreateRequest request)
        {
            string apiMethod = "CreatePixKey";

            // The positional arguments are urlMethod, retry and urlPix. Retry must stay false,
            // because true would make the first 404 final. With "CreatePixKey", the first post
            // goes to "{apiUrlPix}/%20%20CreatePixKey" and a 404 resends to
            // "{apiUrl}/%20%20CreatePixKey".
            return ApiPost<PixKeyCreateRequest, PixKeyCreateResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyCancelResponse PixKeyCancel(PixKeyCancelRequest request)
        {
            string apiMethod = "CancelPixKey";

            return ApiPost<PixKeyCancelRequest, PixKeyCancelResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyGetInfosResponse PixKeyGetInfos(PixKeyGetInfosRequest request)
        {
            string apiMethod = "GetInfosPixKey";

            return ApiPost<PixKeyGetInfosRequest, PixKeyGetInfosResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyGetResponse PixKeyGet(PixKeyGetRequest request)
        {
            string apiMethod = "GetPixKeys";

            return ApiPost<PixKeyGetRequest, PixKeyGetResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyStatusGetResponse PixKeyStatusGet(PixKeyStatusGetRequest request)
        {
            string apiMethod = "GetPixKeyStatus";

            return ApiPost<PixKeyStatusGetRequest, PixKeyStatusGetResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyChangeResponse PixKeyChange(PixKeyChangeRequest request)
        {
            string apiMethod = "ChangePixKey";

            return ApiPost<PixKeyChangeRequest, PixKeyChangeResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyHoldConfirmResponse PixKeyHoldConfirm(PixKeyHoldConfirmRequest request)
        {
            string apiMethod = "ConfirmPixKeyHold";

            return ApiPost<PixKeyHoldConfirmRequest, PixKeyHoldConfirmResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyTokenResendResponse PixKeyTokenResend(PixKeyTokenResendRequest request)
        {
            string apiMethod = "ResendPixKeyToken";

            return ApiPost<PixKeyTokenResendRequest, PixKeyTokenResendResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixKeys
        #region PixPixKeyClaim
        /// <summary>
        /// Claim operations use the same Pix routing as the key methods above: apiUrlPix first,
        /// then apiUrl after a 404.
        /// </summary>
        public PixKeyClaimCancelResponse PixKeyClaimCancel(PixKeyClaimCancelRequest request)
        {
            string apiMethod = "CancelPixKeyClaim";

            return ApiPost<PixKeyClaimCancelRequest, PixKeyClaimCancelResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyClaimReplyExternalResponse PixKeyClaimReplyExternal(PixKeyClaimReplyExternalRequest request)
        {
            string apiMethod = "ReplyExternalPixKeyClaim";

            return ApiPost<PixKeyClaimReplyExternalRequest, PixKeyClaimReplyExternalResponse>(request, apiMethod, "", false, true);
        }
        public PixKeyClaimResponse PixKeyClaim(PixKeyClaimRequest request)
        {
            string apiMethod = "ClaimPixKey";

            return ApiPost<PixKeyClaimRequest, PixKeyClaimResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixKeyClaim
        #region PixPixOut
        public PixOutGenerateResponse PixOutGenerate(PixOutGenerateRequest request)
        {
            string apiMethod = "GeneratePixOut";

            // A 404 here resends the same stamped body to apiUrl. In that case the archive holds
            // two GeneratePixOut files for a single call.
            return ApiPost<PixOutGenerateRequest, PixOutGenerateResponse>(request, apiMethod, "", false, true);
        }
        public PixOutCancelResponse PixOutCancel(PixOutCancelRequest request)
        {
            string apiMethod = "CancelPixOut";

            return ApiPost<PixOutCancelRequest, PixOutCancelResponse>(request, apiMethod, "", false, true);
        }
        /// <summary>
        /// Any filter values travel only in the JSON body. The URL carries nothing but the method
        /// name.
        /// </summary>
        public PixOutGetByDateResponse PixOutGetByDate(PixOutGetByDateRequest request)
        {
            string apiMethod = "GetPixOutByDate";

            return ApiPost<PixOutGetByDateRequest, PixOutGetByDateResponse>(request, apiMethod, "", false, true);
        }
        public PixOutGetByIdResponse PixOutGetById(PixOutGetByIdRequest request)
        {
            string apiMethod = "GetPixOutById";

            return ApiPost<PixOutGetByIdRequest, PixOutGetByIdResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixOut
        #region PixPixOutRefund
        /// <summary>
        /// An overload of PixOutGetByDate, chosen by the refund request type. It calls the refund
        /// listing method, not the plain Pix-out listing.
        /// </summary>
        public PixOutRefundGetByDateResponse PixOutGetByDate(PixOutRefundGetByDateRequest request)
        {
            string apiMethod = "GetRefundPixOutByDate";

            return ApiPost<PixOutRefundGetByDateRequest, PixOutRefundGetByDateResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixOutRefund
        #region PixInRefund
        /// <summary>
        /// Refunds of incoming Pix have their own generate, by-id and by-date methods. These are
        /// separate from the outgoing refund listing above.
        /// </summary>
        public PixInRefundGenerateResponse PixInRefundGenerate(PixInRefundGenerateRequest request)
        {
            string apiMethod = "GenerateRefundPixIn";

            return ApiPost<PixInRefundGenerateRequest, PixInRefundGenerateResponse>(request, apiMethod, "", false, true);
        }
        public PixInRefundGetByIdResponse PixInRefundGetById(PixInRefundGetByIdRequest request)
        {
            string apiMethod = "GetRefundPixInById";

            return ApiPost<PixInRefundGetByIdRequest, PixInRefundGetByIdResponse>(request, apiMethod, "", false, true);
        }
        public PixInRefundGetByDateResponse PixInRefundGetByDate(PixInRefundGetByDateRequest request)
        {
            string apiMethod = "GetRefundPixInByDate";

            return ApiPost<PixInRefundGetByDateRequest, PixInRefundGetByDateResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixInRefund
        #region PixPixIn
        public PixInGetByDateResponse PixInGetByDate(PixInGetByDateRequest request)
        {
            string apiMethod = "GetPixInByDate";

            return ApiPost<PixInGetByDateRequest, PixInGetByDateResponse>(request, apiMethod, "", false, true);
        }
        public PixInGetByIdResponse PixInGetById(PixInGetByIdRequest request)
        {
            string apiMethod = "GetPixInById";

            return ApiPost<PixInGetByIdRequest, PixInGetByIdResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixIn
        #region PixAccountOperationLimit
        public PixAccountOperationLimitGetResponse PixAccountOperationLimitGet(PixAccountOperationLimitGetRequest request)
        {
            string apiMethod = "GetAccountOperationLimit";

            return ApiPost<PixAccountOperationLimitGetRequest, PixAccountOperationLimitGetResponse>(request, apiMethod, "", false, true);
        }
        /// <summary>
        /// Reading and changing the operation limit are separate remote methods, each with its own
        /// request type.
        /// </summary>
        public PixAccountOperationLimitChangeResponse PixAccountOperationLimitChange(PixAccountOperationLimitChangeRequest request)
        {
            string apiMethod = "ChangeAccountOperationLimit";

            return ApiPost<PixAccountOperationLimitChangeRequest, PixAccountOperationLimitChangeResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixAccountOperationLimit
        #region PixPixQRCodes
        public PixGenerateStaticQRCodeResponse PixGenerateStaticQRCode(PixGenerateStaticQRCodeRequest request)
        {
            string apiMethod = "GenerateStaticPixQRCode";

            return ApiPost<PixGenerateStaticQRCodeRequest, PixGenerateStaticQRCodeResponse>(request, apiMethod, "", false, true);
        }
        public PixGenerateDynamicQRCodeResponse PixGenerateDynamicQRCode(PixGenerateDynamicQRCodeRequest request)
        {
            string apiMethod = "GenerateDynamicPixQRCode";

            return ApiPost<PixGenerateDynamicQRCodeRequest, PixGenerateDynamicQRCodeResponse>(request, apiMethod, "", false, true);
        }
        public PixGetInfosHashCodeResponse PixGetInfosHashCode(PixGetInfosHashCodeRequest request)
        {
            string apiMethod = "GetInfosPixHashCode";

            return ApiPost<PixGetInfosHashCodeRequest, PixGetInfosHashCodeResponse>(request, apiMethod, "", false, true);
        }
        public PixGetQRCodeByIdResponse PixGetQRCodeById(PixGetQRCodeByIdRequest request)
        {
            string apiMethod = "GetPixQRCodeById";

            return ApiPost<PixGetQRCodeByIdRequest, PixGetQRCodeByIdResponse>(request, apiMethod, "", false, true);
        }
        /// <summary>
        /// The due-date variants of generate and change use their own remote methods and types.
        /// They are not options on the plain dynamic QR code calls.
        /// </summary>
        public PixGenerateDynamicQRCodeDueDateResponse PixGenerateDynamicQRCodeDueDate(PixGenerateDynamicQRCodeDueDateRequest request)
        {
            string apiMethod = "GenerateDynamicPixQRCodeDueDate";

            return ApiPost<PixGenerateDynamicQRCodeDueDateRequest, PixGenerateDynamicQRCodeDueDateResponse>(request, apiMethod, "", false, true);
        }
        public PixChangeDynamicQRCodeResponse PixChangeDynamicQRCode(PixChangeDynamicQRCodeRequest request)
        {
            string apiMethod = "ChangeDynamicPixQRCode";

            return ApiPost<PixChangeDynamicQRCodeRequest, PixChangeDynamicQRCodeResponse>(request, apiMethod, "", false, true);
        }
        public PixChangeDynamicQRCodeDueDateResponse PixChangeDynamicQRCodeDueDate(PixChangeDynamicQRCodeDueDateRequest request)
        {
            string apiMethod = "ChangeDynamicPixQRCodeDueDate";

            return ApiPost<PixChangeDynamicQRCodeDueDateRequest, PixChangeDynamicQRCodeDueDateResponse>(request, apiMethod, "", false, true);
        }
        public PixCancelQRCodeResponse PixCancelQRCode(PixCancelQRCodeRequest request)
        {
            string apiMethod = "CancelPixQRCode";

            return ApiPost<PixCancelQRCodeRequest, PixCancelQRCodeResponse>(request, apiMethod, "", false, true);
        }
        public PixQRCodeGetByIdentifierResponse PixQRCodeGetByIdentifier(PixQRCodeGetByIdentifierRequest request)
        {
            string apiMethod = "GetPixQRCodeByIdentifier";

            return ApiPost<PixQRCodeGetByIdentifierRequest, PixQRCodeGetByIdentifierResponse>(request, apiMethod, "", false, true);
        }
        #endregion PixPixQRCodes
        #endregion PIX
        #region Billet
        /// <summary>
        /// Any marketplace id and group template the caller set are overwritten here, so every slip
        /// generated through this client uses the configured marketplace and template 2.
        /// </summary>
        public BilletGenerateResponse BilletGenerate(BilletGenerateRequest request)
        {
            string apiMethod = "GenerateBoleto";

            // These fields are set before ApiPost so the values appear in both the archived JSON
            // and the posted body. BilletGenerate is the only method here that writes request
            // fields beyond what FillBaseInfo stamps. The caller's request object keeps these
            // values after the call returns.
            request.MktPlaceId = marketplaceId;
            request.GroupTemplate = 2; // FIXO

            // Billet calls use the default routing: apiUrl first, with one retry to the same base
            // on a 404.
            return ApiPost<BilletGenerateRequest, BilletGenerateResponse>(request, apiMethod);
        }
        public BilletRecurrenceGenerateResponse BilletRecurrenceGenerate(BilletRecurrenceGenerateRequest request)
        {
            string apiMethod = "GenerateRecurrenceBoleto";

            return ApiPost<BilletRecurrenceGenerateRequest, BilletRecurrenceGenerateResponse>(request, apiMethod);
        }
        public BilletCancelResponse BilletCancel(BilletCancelRequest request)
        {
            string apiMethod = "CancelBoleto";

            return ApiPost<BilletCancelRequest, BilletCancelResponse>(request, apiMethod);
        }
        public BilletChangeResponse BilletChange(BilletChangeRequest request)
        {
            string apiMethod = "ChangeBoleto";

            return ApiPost<BilletChangeRequest, BilletChangeResponse>(request, apiMethod);
        }
        public BilletChangeStatusGetResponse BilletChangeStatusGet(BilletChangeStatusGetRequest request)
        {
            string apiMethod = "GetChangeBoleto";

            return ApiPost<BilletChangeStatusGetRequest, BilletChangeStatusGetResponse>(request, apiMethod);
        }
        /// <summary>
        /// The remote name is "GetBoletoInById", and the Payments region uses "GetBoletoOutById".
        /// The two strings differ only by In and Out, so take care not to swap them.
        /// </summary>
        public BilletGetByIdResponse BilletGetById(BilletGetByIdRequest request)
        {
            string apiMethod = "GetBoletoInById";

            return ApiPost<BilletGetByIdRequest, BilletGetByIdResponse>(request, apiMethod);
        }
        public BilletGetListByDateResponse BilletGetListByDate(BilletGetListByDateRequest request)
        {
            string apiMethod = "GetListBoletoByDate";

            return ApiPost<BilletGetListByDateRequest, BilletGetListByDateResponse>(request, apiMethod);
        }
        #endregion Billet
        #region Payments
        /// <summary>
        /// Payment calls use the default routing through apiUrl. Each payment type has its own
        /// generate, lookup and cancel method names.
        /// </summary>
        public PaymentBilletOutGenerateResponse PaymentBilletOutGenerate(PaymentBilletOutGenerateRequest request)
        {
            string apiMethod = "GenerateBoletoOut";

            return ApiPost<PaymentBilletOutGenerateRequest, PaymentBilletOutGenerateResponse>(request, apiMethod);
        }
        public PaymentDARFGenerateResponse PaymentDARFGenerate(PaymentDARFGenerateRequest request)
        {
            string apiMethod = "GeneratePaymentDARF";

            return ApiPost<PaymentDARFGenerateRequest, PaymentDARFGenerateResponse>(request, apiMethod);
        }
        public PaymentGPSGenerateResponse PaymentGPSGenerate(PaymentGPSGenerateRequest request)
        {
            string apiMethod = "GeneratePaymentGPS";

            return ApiPost<PaymentGPSGenerateRequest, PaymentGPSGenerateResponse>(request, apiMethod);
        }
        public PaymentGAREGenerateResponse PaymentGAREGenerate(PaymentGAREGenerateRequest request)
        {
            string apiMethod = "GeneratePaymentGARE";

            return ApiPost<PaymentGAREGenerateRequest, PaymentGAREGenerateResponse>(request, apiMethod);
        }
        public PaymentFGTSGenerateResponse PaymentFGTSGenerate(PaymentFGTSGenerateRequest request)
        {
            string apiMethod = "GeneratePaymentFGTS";

            return ApiPost<PaymentFGTSGenerateRequest, PaymentFGTSGenerateResponse>(request, apiMethod);
        }
        public PaymentDARJGenerateResponse PaymentDARJGenerate(PaymentDARJGenerateRequest request)
        {
            string apiMethod = "GeneratePaymentDARJ";

            return ApiPost<PaymentDARJGenerateRequest, PaymentDARJGenerateResponse>(request, apiMethod);
        }
        public PaymentAllGenerateResponse PaymentAllGenerate(PaymentAllGenerateRequest request)
        {
            // GeneratePayments is a separate remote method from the per-type generate methods
            // above, with its own request and response types.
            string apiMethod = "GeneratePayments";

            return ApiPost<PaymentAllGenerateRequest, PaymentAllGenerateResponse>(request, apiMethod);
        }
        public PaymentInfosGetByBarcodeResponse PaymentInfosGetByBarcode(PaymentInfosGetByBarcodeRequest request)
        {
            string apiMethod = "GetInfosByBarcode";

            return ApiPost<PaymentInfosGetByBarcodeRequest, PaymentInfosGetByBarcodeResponse>(request, apiMethod);
        }
        public PaymentInfosCIPGetByBarcodeResponse PaymentInfosCIPGetByBarcode(PaymentInfosCIPGetByBarcodeRequest request)
        {
            string apiMethod = "GetInfosCIPByBarcode";

            return ApiPost<PaymentInfosCIPGetByBarcodeRequest, PaymentInfosCIPGetByBarcodeResponse>(request, apiMethod);
        }
        public PaymentBilletOutGetByBarcodeResponse PaymentBilletOutGetByBarcode(PaymentBilletOutGetByBarcodeRequest request)
        {
            string apiMethod = "GetBoletoOutByBarcode";

            return ApiPost<PaymentBilletOutGetByBarcodeRequest, PaymentBilletOutGetByBarcodeResponse>(request, apiMethod);
        }
        public PaymentAllGetResponse PaymentAllGet(PaymentAllGetRequest request)
        {
            string apiMethod = "GetPayments";

            return ApiPost<PaymentAllGetRequest, PaymentAllGetResponse>(request, apiMethod);
        }
        public PaymentBilletOutGetByIdResponse PaymentBilletOutGetById(PaymentBilletOutGetByIdRequest request)
        {
            string apiMethod = "GetBoletoOutById";

            return ApiPost<PaymentBilletOutGetByIdRequest, PaymentBilletOutGetByIdResponse>(request, apiMethod);
        }
        public PaymentDARFGetByIdResponse PaymentDARFGetById(PaymentDARFGetByIdRequest request)
        {
            // Remote names here mix casing, for example "GetDarfOutById" beside
            // "CancelPaymentDARF". They are sent verbatim in both the path and the body, so copy
            // them exactly when adding a method.
            string apiMethod = "GetDarfOutById";

            return ApiPost<PaymentDARFGetByIdRequest, PaymentDARFGetByIdResponse>(request, apiMethod);
        }
        public PaymentGPSGetByIdResponse PaymentGPSGetById(PaymentGPSGetByIdRequest request)
        {
            string apiMethod = "GetGpsOutById";

            return ApiPost<PaymentGPSGetByIdRequest, PaymentGPSGetByIdResponse>(request, apiMethod);
        }
        public PaymentGAREGetByIdResponse PaymentGAREGetById(PaymentGAREGetByIdRequest request)
        {
            string apiMethod = "GetGareOutById";

            return ApiPost<PaymentGAREGetByIdRequest, PaymentGAREGetByIdResponse>(request, apiMethod);
        }
        public PaymentDARJGetByIdResponse PaymentDARJGetById(PaymentDARJGetByIdRequest request)
        {
            string apiMethod = "GetDarjOutById";

            return ApiPost<PaymentDARJGetByIdRequest, PaymentDARJGetByIdResponse>(request, apiMethod);
        }
        public PaymentFGTSGetByIdResponse PaymentFGTSGetById(PaymentFGTSGetByIdRequest request)
        {
            string apiMethod = "GetFgtsOutById";

            return ApiPost<PaymentFGTSGetByIdRequest, PaymentFGTSGetByIdResponse>(request, apiMethod);
        }
        public PaymentDARFGetByInformationsResponse PaymentDARFGetByInformations(PaymentDARFGetByInformationsRequest request)
        {
            string apiMethod = "GetDarfOutByInformations";

            return ApiPost<PaymentDARFGetByInformationsRequest, PaymentDARFGetByInformationsResponse>(request, apiMethod);
        }
        public PaymentExpectedDateGetResponse PaymentExpectedDateGet(PaymentExpectedDateGetRequest request)
        {
            string apiMethod = "ExpectedDatePayment";

            return ApiPost<PaymentExpectedDateGetRequest, PaymentExpectedDateGetResponse>(request, apiMethod);
        }
        /// <summary>
        /// Slip payments cancel through "CancelBoletoOut", while the tax payments below use
        /// "CancelPayment" followed by the type name.
        /// </summary>
        public PaymentBilletOutCancelResponse PaymentBilletOutCancel(PaymentBilletOutCancelRequest request)
        {
            string apiMethod = "CancelBoletoOut";

            return ApiPost<PaymentBilletOutCancelRequest, PaymentBilletOutCancelResponse>(request, apiMethod);
        }
        public PaymentGPSCancelResponse PaymentGPSCancel(PaymentGPSCancelRequest request)
        {
            string apiMethod = "CancelPaymentGps";

            return ApiPost<PaymentGPSCancelRequest, PaymentGPSCancelResponse>(request, apiMethod);
        }
        public PaymentGARECancelResponse PaymentGARECancel(PaymentGARECancelRequest request)
        {
            string apiMethod = "CancelPaymentGare";

            return ApiPost<PaymentGARECancelRequest, PaymentGARECancelResponse>(request, apiMethod);
        }
        public PaymentFGTSCancelResponse PaymentFGTSCancel(PaymentFGTSCancelRequest request)
        {
            string apiMethod = "CancelPaymentFgts";

            return ApiPost<PaymentFGTSCancelRequest, PaymentFGTSCancelResponse>(request, apiMethod);
        }
        public PaymentDARJCancelResponse PaymentDARJCancel(PaymentDARJCancelRequest request)
        {
            string apiMethod = "CancelPaymentDARJ";

            return ApiPost<PaymentDARJCancelRequest, PaymentDARJCancelResponse>(request, apiMethod);
        }
        public PaymentDARFCancelResponse PaymentDARFCancel(PaymentDARFCancelRequest request)
        {
            string apiMethod = "CancelPaymentDARF";

            return ApiPost<PaymentDARFCancelRequest, PaymentDARFCancelResponse>(request, apiMethod);
        }
        #endregion Payments
        #region BankTransfer
        public BankTransferMoneyTransferResponse BankTransferMoneyTransfer(BankTransferMoneyTransferRequest request)
        {
            // Transfers go through apiUrl like payments. A 404 on MoneyTransfer resends the same
            // body once to the same base URL.
            string apiMethod = "MoneyTransfer";

            return ApiPost<BankTransferMoneyTransferRequest, BankTransferMoneyTransferResponse>(request, apiMethod);
        }
        public BankTransferCancelResponse BankTransferCancel(BankTransferCancelRequest request)
        {
            string apiMethod = "CancelMoneyTransfer";

            return ApiPost<BankTransferCancelRequest, BankTransferCancelResponse>(request, apiMethod);
        }
        public BankTransferGetByIdResponse BankTransferGetById(BankTransferGetByIdRequest request)
        {
            string apiMethod = "GetMoneyTransferOutById";

            return ApiPost<BankTransferGetByIdRequest, BankTransferGetByIdResponse>(request, apiMethod);
        }
        /// <summary>
        /// GetMoneyTransferOut and GetMoneyTransferOutById are distinct remote methods with
        /// distinct request types.
        /// </summary>
        public BankTransferGetResponse BankTransferGet(BankTransferGetRequest request)
        {
            string apiMethod = "GetMoneyTransferOut";

            return ApiPost<BankTransferGetRequest, BankTransferGetResponse>(request, apiMethod);
        }
        #endregion BankTransfer
        #region DDA
        public DDAEletronicPayerAddResponse DDAEletronicPayerAdd(DDAEletronicPayerAddRequest request)
        {
            // The C# type names spell "Eletronic", while the remote method is
            // "AddElectronicPayer". Only the string reaches the API, so search for the string
            // rather than the type name.
            string apiMethod = "AddElectronicPayer";

            return ApiPost<DDAEletronicPayerAddRequest, DDAEletronicPayerAddResponse>(request, apiMethod);
        }
        public DDAEletronicPayerCancelResponse DDAEletronicPayerCancel(DDAEletronicPayerCancelRequest request)
        {
            string apiMethod = "CancelElectronicPayer";

            return ApiPost<DDAEletronicPayerCancelRequest, DDAEletronicPayerCancelResponse>(request, apiMethod);
        }
        public DDABilletGetResponse DDABilletGet(DDABilletGetRequest request)
        {
            string apiMethod = "GetBoletosDDA";

            return ApiPost<DDABilletGetRequest, DDABilletGetResponse>(request, apiMethod);
        }
        public DDABilletInfosGetResponse DDABilletInfosGet(DDABilletInfosGetRequest request)
        {
            string apiMethod = "GetInfosBoletoDDA";

            return ApiPost<DDABilletInfosGetRequest, DDABilletInfosGetResponse>(request, apiMethod);
        }
        #endregion DDA

        #region CloseAccount
        /// <summary>
        /// Calls the same "CloseAccount" method as AccountClose, but routes it to apiUrlPix and
        /// uses its own request and response types.
        /// </summary>
        public CloseAccountResponse CloseAccount(CloseAccountRequest request)
        {
            string apiMethod = "CloseAccount";

            // Unlike AccountClose, this call passes urlPix true. The first post goes to
            // "{apiUrlPix}/%20%20CloseAccount", and a 404 retry goes to
            // "{apiUrl}/%20%20CloseAccount", the same URL AccountClose uses.
            return ApiPost<CloseAccountRequest, CloseAccountResponse>(request, apiMethod, "", false, true);
        }
        #endregion CloseAccount

        #region Métodos Privados
        /// <summary>
        /// Picks apiUrlPix for Pix endpoints and apiUrl for everything else, then appends "/%20"
        /// and the method. ApiPost already prefixes the method with "%20".
        /// </summary>
        private RestClient GetRestClient(string apiMethod, bool urlPix = false)
        {
            // For example, when ApiPost passes "%20GetPixKeys" with urlPix true, this builds
            // "{apiUrlPix}/%20%20GetPixKeys". A new RestClient is created for every attempt.
            return new RestClient($"{(!urlPix ? apiUrl : apiUrlPix)}/%20{apiMethod}");
        }

        /// <summary>
        /// A fresh request is built for each attempt, so headers and body are never shared between
        /// the first call and the retry.
        /// </summary>
        private RestRequest GetRestRequest()
        {
            // HTTP Basic credentials are the base64 of "key:secret" in UTF-8. Credentials
            // containing a colon would make the pair ambiguous on the server side.
            string apiValues = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{apiKey}:{apiSecret}"));

            RestRequest request = new RestRequest();
            // Only these two headers are set here. The body's content type comes from the
            // AddJsonBody call in ApiPost.
            request.AddHeader("accept", "application/json");
            // HTTP header names are case-insensitive, so this lowercase name is equivalent to
            // "Authorization".
            request.AddHeader("authorization", $"Basic {apiValues}");

            return request;
        }

        /// <summary>
        /// Sends one request to the partner API and deserializes the reply into T2. The request
        /// object is changed in place: FillBaseInfo stamps the method name and the partner and
        /// business-unit ids on it before it is serialized. A 404 triggers exactly one more
        /// attempt. Any other status, including errors, goes straight to deserialization, so
        /// callers must read the error details from the returned object.
        /// </summary>
        private T2 ApiPost<T1, T2>(T1 request, string apiMethod, string urlMethod = "", bool retry = false, bool urlPix = false)
            where T1 : BaseApiRequest
            where T2 : BaseApiResponse
        {
            // An empty urlMethod means the URL segment and the method name sent in the body are
            // the same, which holds for almost every endpoint. Only AccountFull passes a different
            // one.
            if (string.IsNullOrEmpty(urlMethod))
            {
                urlMethod = apiMethod;
            }

            // GetRestClient adds its own "/%20", so the final URL has two encoded spaces before
            // the method. For example, apiMethod "GetAccount" gives "{apiUrl}/%20%20GetAccount".
            // Keep both prefixes when changing either method, or the path shifts.
            var client = GetRestClient($"%20{urlMethod}", urlPix);
            var _request = GetRestRequest();

            // This must run before serialization so the archived JSON and the posted body both
            // carry the method and ids. On the retry it runs again on the same object and writes
            // the same values.
            request.FillBaseInfo(apiMethod, partnerId, businessUnitId);

            // The request is serialized once into a string, so the archived file and the body
            // given to the request start from the same text.
            string fitbankQuery = JsonHelper.Serialize(request, true, false, false);

            // The body is archived before it is sent, so a request that later fails or times out
            // is still on record. Each attempt uploads its own file because the name includes
            // DateTime.Now.Ticks. A retried call therefore leaves two files for the same method.
            AmazonHelper.UploadText(AmazonHelper.S3Places.Integrations, 0, $"fitbank-{apiMethod}-{DateTime.Now.Ticks}.json", fitbankQuery, null);
            _request.AddJsonBody(fitbankQuery);

            // This blocks on the async call, so the public methods stay synchronous for callers.
            var response = client.ExecutePostAsync(_request).Result;

            // The retry flag stops the recursion: the second call passes true, so a second 404
            // falls through to deserialization instead of looping. The second attempt always
            // passes urlPix false, so it is built on apiUrl.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound && !retry)
            {
                // urlMethod is already resolved, so the fallback at the top of the recursive call
                // leaves it unchanged. The first response is discarded, and only the second
                // attempt's body is deserialized, whatever its status.
                return ApiPost<T1, T2>(request, apiMethod, urlMethod, true, false);
            }
            else
            {
                // The raw content is deserialized whatever the status code, so an empty or
                // non-JSON body reaches JsonHelper unchanged.
                string json = response.Content;

                // T2 must derive from BaseApiResponse, so every endpoint returns an object built
                // on that shared base. After two 404s, the object is built from the second 404's
                // body.
                return JsonHelper.Deserialize<T2>(json);
            }
        }
        #endregion Métodos Privados
    }
}
