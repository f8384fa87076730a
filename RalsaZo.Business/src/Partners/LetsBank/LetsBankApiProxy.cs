/*
 * Wraps LetsBankApiClient for one installation and user, turning the user's stored authorization
 * code into tokens before each banking call. Bank-slip, 2FA and Pix operations all go through
 * GetAccessToken. That calls GetRefreshToken, which exchanges the authorization code through
 * SetRefreshToken and writes the tokens and scopes into userData.authorization; the refresh token
 * is then swapped for the access token handed to the client. Each such operation therefore makes
 * two token requests first and changes the shared userData. RefreshToken,
 * GetAccessTokenByRefreshToken and SignupRequestLink skip this chain.
 */
using System;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.LetsBank;
using RalsaZo.Models.Partners.LetsBank.Pix;
using RalsaZo.Models.Partners.LetsBank.Proxy2fa;
using RalsaZo.Models.Partners.LetsBank.Slip;
using RalsaZo.Models.Partners.LetsBank.SignUp;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.LetsBank
{
    public class LetsBankApiProxy
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Public and updated in place by SetRefreshToken and RefreshToken, so after any
        /// token-fetching call it holds the latest tokens and scopes.
        /// </summary>
        public UserConfig userData;

        private readonly LetsBankApiClient apiClient;

        public LetsBankApiProxy(InstallAttributes installAttributes, ILogger logger, UserConfig userData)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            apiClient = new LetsBankApiClient(this.logger);

            this.userData = userData;
        }

        private string GetAccessToken()
        {
            // A new refresh token is obtained on every call; no access token is kept between
            // operations.
            var refreshToken = GetRefreshToken();
            var result = apiClient.GetAccessTokenByRefreshToken(refreshToken);

            return result.access_token;
        }

        private string GetRefreshToken()
        {
            try
            {
                // Called first only as a guard: a missing code throws here, and the catch below
                // turns that into "RefreshToken inválido".
                GetAuthorizationCode();
                // SetRefreshToken logs and swallows its own failures. If the exchange fails, a
                // refresh token already stored in userData is still returned, and only an empty
                // one reaches the throw.
                SetRefreshToken();

                // Validação do retorno
                if (userData != null && userData.authorization != null
                    && !string.IsNullOrEmpty(userData.authorization.refreshToken))
                {
                    return userData.authorization.refreshToken;
                }

                throw new Exception("RefreshToken inválido");
            }
            catch (Exception)
            {
                // Every failure in this method, including the missing-code case, surfaces with the
                // same message and without the original exception.
                throw new Exception("RefreshToken inválido");
            }
        }

        private void SetRefreshToken()
        {
            try
            {
                var authorizationCode = GetAuthorizationCode();
                var environment = Application.GetEnvironment();
                var redirectUri = GetRedirectUri();
                var refreshToken = apiClient.RefreshToken(authorizationCode, redirectUri);

                // Both tokens and the two fixed scope strings are written only when the exchange
                // succeeds.
                userData.authorization.refreshToken = refreshToken.refresh_token;
                userData.authorization.scopeBillet = "bankbillet";
                userData.authorization.accessToken = refreshToken.access_token;
                userData.authorization.scopeBank = "bank";
            }
            catch (Exception ex)
            {
                var txt = "LetsBank: Erro no recebimento do Refresh_Token";
                logger.WriteError(ex, txt, ex.Message, MethodBase.GetCurrentMethod());
            }
        }

        private string GetAuthorizationCode()
        {
            if (userData != null && userData.authorization != null
                && !string.IsNullOrEmpty(userData.authorization.code))
            {
                return userData.authorization.code;
            }

            throw new Exception("Código de autorização inválido");
        }

        private string GetRedirectUri(bool skipConfig = false)
        {
            // Validação da redirect_uri
            if (!skipConfig && userData != null && userData.inviteRequest != null
                && !string.IsNullOrEmpty(userData.inviteRequest.redirectUri))
            {
                return userData.inviteRequest.redirectUri;
            }

            var environment = Application.GetEnvironment();

            // Otherwise the URI is built from the environment's API base and the client id: with
            // base X and client id 42 it becomes X/v1/LetsBank/ReceiveInvite/42.
            return $"{Application.GetApiUrl(environment, 1, installAttributes.ClientId)}/v1/LetsBank/ReceiveInvite/{installAttributes.ClientId}";
        }

        /// <summary>
        /// Performs the same exchange as SetRefreshToken, but returns the client's response and
        /// rethrows after logging, so callers see the failure.
        /// </summary>
        public RefreshToken RefreshToken()
        {
            try
            {
                var authorizationCode = GetAuthorizationCode();
                var environment = Application.GetEnvironment();
                var redirectUri = GetRedirectUri();
                var refreshToken = apiClient.RefreshToken(authorizationCode, redirectUri);

                userData.authorization.refreshToken = refreshToken.refresh_token;
                userData.authorization.scopeBillet = "bankbillet";
                userData.authorization.accessToken = refreshToken.access_token;
                userData.authorization.scopeBank = "bank";

                return refreshToken;
            }
            catch (Exception ex)
            {
                var txt = "LetsBank: Erro no recebimento do Refresh_Token";
                this.logger.WriteError(ex, txt, ex.Message, MethodBase.GetCurrentMethod());
                throw;
            }
        }

        /// <summary>
        /// This and SignupRequestLink pass straight through without obtaining a token or touching
        /// userData.
        /// </summary>
        public RefreshToken GetAccessTokenByRefreshToken(string refreshToken)
            => apiClient.GetAccessTokenByRefreshToken(refreshToken);

        public SignupLinkResponse SignupRequestLink(SignupLinkRequest request)
            => apiClient.SignupRequestLink(request);

        public RegisterBankSlip BankSlipRegister(BankSlipRegisterRequest request)
        {
            // Every operation from here on starts with GetAccessToken, so it fails with
            // "RefreshToken inválido" when no usable refresh token is found, before its own
            // request is sent.
            var accessToken = GetAccessToken();
            return apiClient.BankSlipRegister(accessToken, request);
        }

        public byte[] DownloadAsync(string hash)
        {
            var accessToken = GetAccessToken();
            return apiClient.DownloadAsync(accessToken, hash);
        }

        public Proxy2faResponse Proxy2faBegin()
        {
            var accessToken = GetAccessToken();
            var result = apiClient.Proxy2faBegin(accessToken);

            return result;
        }

        public Proxy2faResponse Proxy2faConfirmTransaction(string voucher, string transactionId, string clientToken)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.Proxy2faConfirmTransaction(accessToken, voucher, transactionId, clientToken);

            return result;
        }

        public Proxy2faResponse Proxy2faEnd(string voucher)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.Proxy2faEnd(accessToken, voucher);

            return result;
        }

        /// <summary>
        /// active defaults to true and is forwarded unchanged.
        /// </summary>
        public PixKeyListResponse PixKeyList(bool active = true)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixKeyList(accessToken, active);

            return result;
        }

        public LetsBankApiBaseResponse PixKeyCreate()
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixKeyCreate(accessToken);

            return result;
        }

        public LetsBankApiBaseResponse PixAdhered()
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixAdhered(accessToken);

            return result;
        }

        public PixDynamicQRCodeResponse PixQrCodeDynamic(PixDynamicQRCodeRequest request)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixQrCodeDynamic(accessToken, request);

            return result;
        }

        /// <summary>
        /// The optional additionalInformations defaults to null and is forwarded along with the
        /// voucher, amount and source id.
        /// </summary>
        public LetsBankTransactionResponse PixReimbursement(string voucher, decimal reimbursementValue,
            string sourceId, string additionalInformations = null)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixReimbursement(accessToken, voucher, reimbursementValue,
                sourceId, additionalInformations);

            return result;
        }

        public PixReimbursementLimitResponse PixReimbursementLimit(string sourceId)
        {
            var accessToken = GetAccessToken();
            var result = apiClient.PixReimbursementLimit(accessToken, sourceId);

            return result;
        }
    }
}
