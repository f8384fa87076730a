/*
 * Talks to the Aberto partner as a fidelity-program integration. The constructor registers the
 * partner with the base class and reads its settings from configuration. TokenFidelity is the only
 * member that makes a network call: it posts a client-credentials form to an OAuth2 token
 * endpoint, logs the outcome, and either returns the parsed token or throws. RescueBenefit,
 * AccumulationBenefit and Reversal build their responses in memory, copying the identifiers from
 * the request. Every override of the base contract throws NotSupportedException.
 */
using RalsaZo.Business.Partners.FidelityProgram;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Aberto;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Text;

namespace RalsaZo.Business.Partners
{
    public class AbertoBusiness : FidelityProgramIntegrationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly string baseUrl;
        private readonly string username;
        private readonly string password;

        /// <summary>
        /// Passes PartnersEnum.Aberto so the base class knows which partner this instance serves;
        /// the three settings are read once here under the "Aberto:" configuration prefix.
        /// </summary>
        public AbertoBusiness(InstallAttributes installAttributes, ILogger logger)
            : base(installAttributes, logger, PartnersEnum.Aberto)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            baseUrl = Library.Configuration.GetString("Aberto:baseUrl");
            username = Library.Configuration.GetString("Aberto:username");
            password = Library.Configuration.GetString("Aberto:password");
        }

        /// <summary>
        /// Requests an access token with the OAuth2 client-credentials grant. The grant type and
        /// scope sent are fixed literals, so the grant_type and scope set on the request object
        /// never reach the server.
        /// </summary>
        public GenerateTokenResponse TokenFidelity()
        {
            var request = new GenerateTokenRequest();
            request.client_secret = "";
            request.client_Id = "";
            request.grant_type = "";
            request.scope = "";

            var client = new RestClient("{{AUTH-HOST}}oauth2/v2.0/token");
            // Default headers go on every request this client executes; the same credential values
            // are also sent as form fields below.
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            client.AddDefaultHeader("client_Id", request.client_Id);
            client.AddDefaultHeader("client_secret", request.client_secret);
            client.AddDefaultHeader("grant_type", "client_credentials");
            client.AddDefaultHeader("scope", "Basic");

            var restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            // For a POST with no explicit body, RestSharp sends these parameters as the
            // application/x-www-form-urlencoded body, which is where an OAuth2 token endpoint
            // reads them.
            restRequest.AddParameter("client_id", request.client_Id);
            restRequest.AddParameter("client_secret", request.client_secret);
            restRequest.AddParameter("grant_type", "client_credentials");
            restRequest.AddParameter("scope", "Basic");
            var response = client.Execute(restRequest);

            // IsSuccessful is false both for a non-2xx status and for a transport failure. Either
            // way the raw body is logged and becomes the exception message, so callers get an
            // exception rather than a null token.
            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "GenerateToken", JsonHelper.Serialize(response.Content), System.Reflection.MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }

            // Parsing happens only after a success status, so an error body is never read as a
            // token; the status code, not the token, is what gets logged.
            var tokenResponse = JsonHelper.Deserialize<GenerateTokenResponse>(response.Content);
            logger.WriteMessage("GenerateToken", response.StatusCode.ToString(), System.Reflection.MethodInfo.GetCurrentMethod());

            return tokenResponse;
        }

        /// <summary>
        /// Returns the balance as a string built from Random.Next(200), so values run from 0 to 199
        /// and change on each call; the request is not read.
        /// </summary>
        public string BalanceAvailable(BalanceAvailableRequest request)
        {
            return new Random().Next(200).ToString();
        }

        /// <summary>
        /// Builds the rescue result without any remote call. A fresh GUID becomes transactionId,
        /// the partner, merchant-transaction and merchant ids are echoed from the request, and
        /// returnStatusId is the string "1".
        /// </summary>
        public RescueBenefitResponse RescueBenefit(RescueBenefitRequest request)
        {
            Random random = new Random();
            var response = new RescueBenefitResponse
            {
                transactionId = Guid.NewGuid().ToString(),
                partnerTransactionId = request.partnerTransactionId,
                merchantTransactionId = request.merchantTransactionId,
                merchantId = request.merchantId,
                returnStatusId = "1",
                message = "Teste ",
                formattedMessage = "Teste ",
            };

            // Next(200) yields 0 to 199, and the eligible total equals it, so minimumCardPayment
            // from Next(total) stays below the total. For example, a total of 50 gives 0 to 49,
            // and a total of 0 makes Next(0) return 0 instead of throwing.
            response.totalOfBenefits = random.Next(200);
            response.totalOfElegibleProducts = response.totalOfBenefits;
            response.minimumCardPayment = random.Next(Convert.ToInt32(response.totalOfElegibleProducts));

            return response;
        }

        /// <summary>
        /// Echoes the request's partner, merchant, operation-type and client identifiers back with
        /// checkoutId fixed to "1"; nothing is sent to the partner.
        /// </summary>
        public AccumulationResponse AccumulationBenefit(AccumulationRequest request)
        {
            return new AccumulationResponse
            {
                partnerTransactionId = request.partnerTransactionId,
                merchantId = request.merchantId,
                merchantTransactionId = request.merchantTransactionId,
                operationTypeId = request.operationTypeId,
                checkoutId = "1",
                clientIdentifierTypeId = request.clientIdentifierTypeId,
                clientId = request.clientId
            };
        }

        /// <summary>
        /// Each call gets a new GUID as transactionId; unlike RescueBenefit, returnStatusId here is
        /// the integer 1.
        /// </summary>
        public ReversalResponse Reversal(ReversalRequest request)
        {
            return new ReversalResponse
            {
                transactionId = Guid.NewGuid().ToString(),
                partnerTransactionId = request.partnerTransactionId,
                merchantId = request.merchantId,
                merchantTransactionId = request.merchantTransactionId,
                returnStatusId = 1,
                message = "Teste",
                formattedMessage = "Teste",
            };
        }

        #region FidelityProgramIntegrationBusiness
        /// <summary>
        /// Every member of this region overrides the FidelityProgramIntegrationBusiness contract by
        /// throwing NotSupportedException, so code that reaches this class through the base type
        /// fails at call time rather than getting an empty result.
        /// </summary>
        public override bool CheckExistsPointsToCoupon(Models.Pos.Coupon coupon, out decimal merchantPoints)
        {
            throw new NotSupportedException();
        }

        public override Client ClientGet(ClientRequest request)
        {
            throw new NotSupportedException();
        }

        public override Client ClientSave(ClientRequest request)
        {
            throw new NotSupportedException();
        }

        public override Company CompanyGet()
        {
            throw new NotSupportedException();
        }

        public override CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null)
        {
            throw new NotSupportedException();
        }

        public override T CreateCompanyConfiguration<T>(Models.Financial.PaymentType paymentType, string enabled)
        {
            throw new NotSupportedException();
        }

        public override void FidelityProgramSave(long couponID, SaleFidelity sale, decimal merchantPoints)
        {
            throw new NotSupportedException();
        }

        public override void FidelityProgramSaveCouponPoints(Models.Pos.Coupon coupon, decimal distributedPoints)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizeApplyPreSale(Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, string id)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizePreSale(Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null)
        {
            throw new NotSupportedException();
        }

        public override decimal MerchantPoints()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity PaymentCancel(string saleId, string paymentId)
        {
            throw new NotSupportedException();
        }

        public override ReceivedPointsList ReceivedPointsList()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleCancel(string id, Models.Pos.Coupon coupon = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleGet()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SalePost<T>(T request)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SendSale(Models.Pos.Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null)
        {
            throw new NotSupportedException();
        }

        public override TokenFidelity TokenGeneration(TokenFidelityRequest request)
        {
            throw new NotSupportedException();
        }

        public override TokenFidelity TokenValidation(TokenFidelityRequest request)
        {
            throw new NotSupportedException();
        }        

        /// <summary>
        /// Because both REST helpers throw, TokenFidelity builds its own RestClient and RestRequest
        /// directly instead of going through them.
        /// </summary>
        protected override RestClient GetApiClient(string userIdentifier = null)
        {
            throw new NotSupportedException();
        }

        protected override RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
