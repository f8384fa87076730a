/*
 * Exposes FitBank partner operations by handing each request object, unchanged, to a
 * FitBankApiClient built in the constructor and returning that client's response as is. No method
 * here validates, logs, retries or catches anything, so a null request goes to the client as it
 * is, and any exception the client throws propagates to the caller. The forwarding methods read no
 * field besides apiClient; the other fields only hold constructor arguments.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.FitBank.Api;

namespace RalsaZo.Business.Partners.FitBank
{
    public class FitBankApiProxy
    {
        /// <summary>
        /// Assigned only by the first constructor; it stays null when the logger-and-config
        /// constructor is used.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Public and writable, so callers can replace it after construction; only the first
        /// constructor sets it.
        /// </summary>
        public UserConfig userData;
        /// <summary>
        /// Set only by the second constructor, which leaves userData null, so whether userData or
        /// useConfig holds the caller's configuration depends on which constructor built the proxy.
        /// </summary>
        private UserConfig useConfig;
        /// <summary>
        /// One client per proxy instance, built with the proxy's logger and shared by every
        /// forwarding method, so concurrent calls on one proxy are concurrent calls on one client.
        /// </summary>
        private readonly FitBankApiClient apiClient;

        /// <summary>
        /// Both constructors create apiClient, which every forwarding method below calls.
        /// </summary>
        public FitBankApiProxy(InstallAttributes installAttributes, ILogger logger, UserConfig userData)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // Runs after the logger is assigned, so the client receives the caller's logger rather
            // than null.
            this.apiClient = new FitBankApiClient(this.logger);
            this.userData = userData;
        }

        /// <summary>
        /// Sets logger, apiClient and useConfig; installAttributes and userData keep their
        /// defaults.
        /// </summary>
        public FitBankApiProxy(ILogger logger, UserConfig useConfig)
        {
            this.logger = logger;
            this.apiClient = new FitBankApiClient(this.logger);
            this.useConfig = useConfig;
        }

        /// <summary>
        /// Like every method below, returns the client's response object itself, without inspecting
        /// or wrapping it.
        /// </summary>
        public AccountLimitedResponse AccountCreate(AccountLimitedRequest request)
        {
            return apiClient.AccountCreate(request);
        }

        public ChangePersonInfoResponse ChangePersonInfo(ChangePersonInfoRequest request)
        {
            return apiClient.ChangePersonInfo(request);
        }

        public AccountGetResponse AccountGet(AccountGetRequest request)
        {
            return apiClient.AccountGet(request);
        }
        public UserCreateResponse UserCreate(UserCreateRequest request)
        {
            return apiClient.UserCreate(request);
        }

        public DocumentResendResponse SendDocuments(DocumentResendRequest request)
        {
            return apiClient.SendDocuments(request);
        }

        public BilletGenerateResponse BilletGenerate(BilletGenerateRequest request)
        {
            return apiClient.BilletGenerate(request);
        }
        public PaymentBilletOutGenerateResponse PaymentBilletOutGenerate(PaymentBilletOutGenerateRequest request)
        {
            return apiClient.PaymentBilletOutGenerate(request);
        }

        public PaymentInfosGetByBarcodeResponse PaymentInfosGetByBarcode(PaymentInfosGetByBarcodeRequest request)
        {
            return apiClient.PaymentInfosGetByBarcode(request);
        }

        public PixKeyCreateResponse PixKeyCreate(PixKeyCreateRequest request)
        {
            return apiClient.PixKeyCreate(request);
        }

        public PixKeyCancelResponse PixKeyCancel(PixKeyCancelRequest request)
        {
            return apiClient.PixKeyCancel(request);
        }

        public PixKeyGetInfosResponse PixKeyGetInfos(PixKeyGetInfosRequest request)
        {
            return apiClient.PixKeyGetInfos(request);
        }

        public PixKeyGetResponse PixKeyGet(PixKeyGetRequest request)
        {
            return apiClient.PixKeyGet(request);
        }

        public PixOutGenerateResponse PixOutGenerate(PixOutGenerateRequest request)
        {
            return apiClient.PixOutGenerate(request);
        }

        public PixInRefundGenerateResponse PixInRefundGenerate(PixInRefundGenerateRequest request)
        {
            return apiClient.PixInRefundGenerate(request);
        }

        public PixGenerateStaticQRCodeResponse PixGenerateStaticQRCode(PixGenerateStaticQRCodeRequest request)
        {
            return apiClient.PixGenerateStaticQRCode(request);
        }

        public PixGenerateDynamicQRCodeResponse PixGenerateDynamicQRCode(PixGenerateDynamicQRCodeRequest request)
        {
            return apiClient.PixGenerateDynamicQRCode(request);
        }

        public PixGetInfosHashCodeResponse PixGetInfosHashCode(PixGetInfosHashCodeRequest request)
        {
            return apiClient.PixGetInfosHashCode(request);
        }

        /// <summary>
        /// Each operation here is a one-line pass-through, so a new operation needs a matching
        /// method on FitBankApiClient before it can be forwarded.
        /// </summary>
        public PixGetQRCodeByIdResponse PixGetQRCodeById(PixGetQRCodeByIdRequest request)
        {
            return apiClient.PixGetQRCodeById(request);
        }
    }
}
