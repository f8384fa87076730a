/*
 * Runs a cash-withdrawal partner integration. The constructor loads the endpoint settings and the
 * stored account. Each withdrawal is checked against configured hour windows and amount limits,
 * and every remote call (register, verify, confirm) is a JSON POST authorized by an RS256 JWT
 * signed with the configured PEM key. The account is kept as JSON in the company's partner
 * configuration and is cached in a field after the first read, while tecBanConfig is rebuilt on
 * every GetConfig call. Register is the main path: validate, build and sign claims, post, turn the
 * returned code into a QR image and record a withdrawal intention waiting for validation. Helpers
 * also create the withdrawal payment type, check partner signatures and email a signup request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalsaZo.Models.Partners.TecBan;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Partners.TecBan;
using System.Linq;
using RalsaZo.Library;
using RalsaZo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using RalsaZo.Models.Partners;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using RalsaZo.Models.Partners.TecnoSpeed.PlugMessage;
using System.Reflection;

namespace RalsaZo.Business.Partners.TecBan
{
    using Configuration = RalsaZo.Library.Configuration;
    public class TecBanBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Rebuilt by each GetConfig call. Register, Verify, Confirm, CreateToken and DecodeToken
        /// read its ApiUrl and PublicRsaKey.
        /// </summary>
        private TecBanConfig tecBanConfig;
        /// <summary>
        /// Cached account read from the partner config. It stays null until GetAccount finds stored
        /// JSON. SaveAccount's parameter has the same name, so saving does not refresh this field.
        /// </summary>
        private RegisterAccount registerAccount;

        private readonly DataAccess.Partners.PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;
        private readonly TecBanDataAccess tecBanDataAccess;

        /// <summary>
        /// Config and account are loaded eagerly, so building this object reads configuration and
        /// the partner config store. A missing account leaves registerAccount null without failing.
        /// </summary>
        public TecBanBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersDataAccess = new DataAccess.Partners.PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            tecBanDataAccess = new TecBanDataAccess(installAttributes, logger);

            GetConfig();
            GetAccount();
        }

        public TecBanConfig GetConfig()
        {
            tecBanConfig = new TecBanConfig();
            tecBanConfig.ApiUrl = Configuration.GetString("TecBan:SaquePix:ApiUrl");
            // IndexOf > 0 cuts "/v0" and everything after it, so a value like host/v0/pix becomes
            // host. When "/v0" is absent or at index 0, the value is kept as is. The request paths
            // /register, /verify and /confirm are appended to this base.
            if (tecBanConfig.ApiUrl.IndexOf("/v0") > 0)
            {
                tecBanConfig.ApiUrl = tecBanConfig.ApiUrl.Substring(0, tecBanConfig.ApiUrl.IndexOf("/v0"));
            }
            tecBanConfig.PublicRsaKey = Configuration.GetString("TecBan:SaquePix:PublicRsaKey");
            return tecBanConfig;
        }

        public RegisterAccount GetAccount()
        {
            // Lazy load: once an account is cached, later calls never go back to the store.
            if (registerAccount == null)
            {
                var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.TecBan);
                if (companyPartnerConfig != null && companyPartnerConfig.ConfigJson != null)
                {
                    // If no config row exists or its ConfigJson is null, the field stays null and
                    // null is returned.
                    registerAccount = JsonHelper.Deserialize<RegisterAccount>(companyPartnerConfig.ConfigJson);
                }
            }
            return registerAccount;
        }

        public RegisterAccount SaveAccount(RegisterAccount registerAccount)
        {
            // Makes sure the withdrawal payment type exists before the account is stored. Because
            // SavePaymentType returns an existing match, repeated saves do not duplicate it.
            SavePaymentType();
            // Stores the passed account, not the cached field, as JSON and always marks the config
            // active.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.TecBan, Newtonsoft.Json.JsonConvert.SerializeObject(registerAccount), null, true);
            return registerAccount;
        }

        public CompanyPartnerConfig DisableEnable()
        {
            // This only ever disables. When no config exists it returns null without writing.
            // Otherwise it saves the cached account JSON with Active forced to false and returns
            // the loaded config with Active set false.
            var companyPartnerConfig = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.TecBan);
            if (companyPartnerConfig == null)
            {
                return null;
            }
            companyPartnerConfig.Active = false;
            var configJsonString = JsonHelper.Serialize(registerAccount);
            new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigSave(PartnersEnum.TecBan, configJsonString, null, companyPartnerConfig.Active);
            return companyPartnerConfig;
        }

        /// <summary>
        /// Idempotent: an existing type with EcfAlias "FENNOVIO-SAQUE" is returned untouched. Only
        /// otherwise is a new one created and saved.
        /// </summary>
        public RalsaZo.Models.Financial.PaymentType SavePaymentType()
        {
            var paymentTypeBusiness = new RalsaZo.Business.Financial.PaymentTypeBusiness(installAttributes, logger);
            // The alias is compared as a string, so a payment type with a null alias simply does
            // not match.
            var paymentType = paymentTypeBusiness.ListAll().Where(currentPaymentType => string.Equals(currentPaymentType.EcfAlias, "FENNOVIO-SAQUE")).FirstOrDefault();
            if (paymentType != null)
                return paymentType;

            paymentType = new Models.Financial.PaymentType();
            paymentType.IsPdv = true;
            paymentType.Name = "SAQUE";
            paymentType.Order = 999;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = "FENNOVIO-SAQUE";
            paymentType.Code = "99";
            paymentType.IsOnline = true;
            paymentType.Active = true;

            // Guards the case where a new PaymentType comes without a conditions list, so the
            // lookup and Add below do not hit null.
            if (paymentType.PaymentConditions == null)
                paymentType.PaymentConditions = new List<Models.Financial.PaymentCondition>();

            var paymentCondition = paymentType.PaymentConditions.FirstOrDefault(c => c.Name == "PIX" || c.Name == "(PIX)");
            if (paymentCondition == null)
            {
                paymentCondition = new Models.Financial.PaymentCondition();
                paymentCondition.Name = "PIX";
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.PercentInterest = 5;
                paymentCondition.IntervalDays = 1;
                paymentType.PaymentConditions.Add(paymentCondition);
            }
            // These settings are applied again whether the PIX condition was found or just
            // created, so a found condition ends up with the same values.
            paymentCondition.IsActiveSale = true;
            paymentCondition.IsCashCondition = false;
            paymentCondition.IsPreDefined = true;
            paymentCondition.IsActivePurchase = false;
            paymentCondition.PercentInterest = 5;
            paymentCondition.IntervalDays = 1;

            return paymentTypeBusiness.Save(paymentType);
        }

        public CashWithdraw AddWithdrawIntention(CashWithdraw obj)
        {
            return tecBanDataAccess.AddWithdrawIntention(obj);
        }

        public CashWithdraw GetLastTransaction(string internalTransactionId)
        {
            return tecBanDataAccess.GetLastTransaction(internalTransactionId);
        }

        public ParamSaquesPix WithdrawalParameter()
        {
            try
            {
                // These settings use dot-separated keys, unlike the colon-separated keys read by
                // GetConfig.
                string SaquePixTempoLimite = Configuration.GetString("TecBan.SaquePix.TempoLimite");
                string SaquePixValorMinimo = Configuration.GetString("TecBan.SaquePix.ValorMinimo");

                string SaquePixDiurnoInicio = Configuration.GetString("TecBan.SaquePix.Diurno.Inicio");
                string SaquePixDiurnoFim = Configuration.GetString("TecBan.SaquePix.Diurno.Fim");
                string SaquePixDiurnoLimite = Configuration.GetString("TecBan.SaquePix.Diurno.Limite");

                string SaquePixNoturnoInicio = Configuration.GetString("TecBan.SaquePix.Noturno.Inicio");
                string SaquePixNoturnoFim = Configuration.GetString("TecBan.SaquePix.Noturno.Fim");
                string SaquePixNoturnoLimite = Configuration.GetString("TecBan.SaquePix.Noturno.Limite");

                // TempoLimite is multiplied by 0.0166667 (about 1/60) and formatted with "N" in
                // the current culture, so 300 gives about 5.00. An empty or one-character value
                // yields "0". Every other value is passed through as the raw configured string.
                return (new ParamSaquesPix()
                {
                    saquePixTempoLimite = SaquePixTempoLimite.Length > 1 ? (Library.Parser.ToInt32(SaquePixTempoLimite) * 0.0166667).ToString("N") : "0",
                    saquePixValorMinimo = SaquePixValorMinimo,
                    saquePixDiurnoInicio = SaquePixDiurnoInicio,
                    saquePixDiurnoFim = SaquePixDiurnoFim,
                    saquePixDiurnoLimite = SaquePixDiurnoLimite,
                    saquePixNoturnoInicio = SaquePixNoturnoInicio,
                    saquePixNoturnoFim = SaquePixNoturnoFim,
                    saquePixNoturnoLimite = SaquePixNoturnoLimite
                });
            }
            catch (Exception ex)
            {
                // Logs, then rethrows a plain Exception that carries only the original message.
                logger.WriteError(null, "TecBan: Pegando Parametro TecBan", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod());
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns a status and message and never throws for a rejected amount. It can still throw
        /// when an hour setting or the amount is not a valid number, because Int32.Parse and
        /// Convert.ToDecimal are used unguarded.
        /// </summary>
        public ValidateParamSaquesPix ValidateWithdrawalTime(string amount)
        {

            string SaquePixValorMinimo = Configuration.GetString("TecBan.SaquePix.ValorMinimo");

            string SaquePixDiurnoInicio = Configuration.GetString("TecBan.SaquePix.Diurno.Inicio");
            string SaquePixDiurnoFim = Configuration.GetString("TecBan.SaquePix.Diurno.Fim");
            string SaquePixDiurnoLimite = Configuration.GetString("TecBan.SaquePix.Diurno.Limite");

            string SaquePixNoturnoInicio = Configuration.GetString("TecBan.SaquePix.Noturno.Inicio");
            string SaquePixNoturnoFim = Configuration.GetString("TecBan.SaquePix.Noturno.Fim");
            string SaquePixNoturnoLimite = Configuration.GetString("TecBan.SaquePix.Noturno.Limite");

            decimal SaquePixLimiteTransacao = 0;
            decimal SaquePixnValorTransacao = 0;

            // Local server hour, from 0 to 23.
            var hora = Int32.Parse(DateTime.Now.ToString("HH"));

            // The amount is a string in cents, so "5000" becomes 50.00. An empty or one-character
            // string stays 0, which can never pass the approval check below.
            if (amount.Length > 1)
            {
                SaquePixnValorTransacao = Convert.ToDecimal(amount) / 100;
            }

            decimal SaquePixnValorMinimo = 0;

            // The minimum uses the same cents convention and the same length > 1 rule. Left at 0,
            // it disables the minimum check.
            if (SaquePixValorMinimo.Length > 1)
            {
                SaquePixnValorMinimo = Convert.ToDecimal(SaquePixValorMinimo) / 100;
            }

            // Both bounds of the daytime window are inclusive. The night branch applies only when
            // the hour falls outside NoturnoInicio..NoturnoFim. If neither branch matches, the
            // limit stays 0 and the amount is rejected as over the limit.
            if (hora >= Int32.Parse(SaquePixDiurnoInicio) && hora <= Int32.Parse(SaquePixDiurnoFim))
            {
                SaquePixLimiteTransacao = Convert.ToDecimal(SaquePixDiurnoLimite) / 100;
            }
            else if (hora < Int32.Parse(SaquePixNoturnoInicio) || hora > Int32.Parse(SaquePixNoturnoFim))
            {
                SaquePixLimiteTransacao = Convert.ToDecimal(SaquePixNoturnoLimite) / 100;
            }

            // The minimum is checked first, so a too-small amount gets the minimum message even
            // when it is also within the limit.
            if (SaquePixnValorMinimo > 0 && SaquePixnValorTransacao < SaquePixnValorMinimo)
            {
                return (new ValidateParamSaquesPix()
                {
                    status = false,
                    message = "TecBan : Valor Mínimo para a transação é de R$ " + SaquePixnValorMinimo.ToString() + ",00"
                });
            }

            // Approval needs all three: a positive amount, a positive limit for the current hour,
            // and the amount at or below that limit. For example, 50.00 against a 500.00 limit
            // passes.
            if (SaquePixnValorTransacao > 0 && SaquePixLimiteTransacao > 0 && SaquePixnValorTransacao <= SaquePixLimiteTransacao)
            {
                return (new ValidateParamSaquesPix()
                {
                    status = true,
                    message = ""
                });
            }

            // The fallback message reports the current hour and the limit in use, which is 0 when
            // no window matched.
            return (new ValidateParamSaquesPix()
            {
                status = false,
                message = "TecBan : Excedeu Limite da transação para " + DateTime.Now.ToString("HH") + " Horas o Limite é de R$ " + SaquePixLimiteTransacao.ToString()
            });
        }

        public Register Register(string amount)
        {
            // Covers a constructor that found no account. If the store still has none, the
            // dereference below throws, and the catch turns it into a plain Exception.
            if (registerAccount == null)
            {
                GetAccount();
            }

            try
            {
                #region Validar horário e valores para limites de transação

                // A failed validation throws inside the try, so the outer catch logs the message a
                // second time before rethrowing.
                ValidateParamSaquesPix validateParamSaquesPix = ValidateWithdrawalTime(amount);
                if (validateParamSaquesPix.status == false)
                {
                    logger.WriteError(null, "TecBan: Register", JsonHelper.Serialize(validateParamSaquesPix.message), MethodBase.GetCurrentMethod());
                    throw new Exception(validateParamSaquesPix.message);
                }
                #endregion

                // SrcId is overwritten on the cached account before serialization, so the value
                // appears in both the request body and the token claims.
                registerAccount.SrcId = "123456789";
                // A fresh GUID for each call becomes the uuid of the lastTrx claim.
                Guid uuid = Guid.NewGuid();

                var lastTransaction = GetLastTransaction(uuid.ToString());

                var settings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                };

                // The request body is the whole account serialized in camelCase. The transaction
                // data travels only inside the signed token.
                var payload = JsonConvert.SerializeObject(registerAccount, settings);

                // Token claims carry the account ids, the raw cents amount as both amount and
                // changeAmount, and a lastTrx block stamped with the current local time and
                // response code "00".
                var objToken = new Dictionary<string, object>()
                {
                    {"termId", registerAccount.TermId },
                    {"establishmentId", registerAccount.EstablishmentId },
                    {"integratorId", registerAccount.IntegratorId },
                    {"srcId", registerAccount.SrcId },
                    {"transactionData", new Dictionary<string, object>(){
                    {"transactionType", "SAQ" },
                    {"amount", amount },
                    {"changeAmount", amount },
                    } },
                    {"lastTrx",new Dictionary<string, object>(){
                    {
                        "uuid", uuid.ToString()
                    },{    "dateTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") },
                    {    "responseCode", "00" },
                    { "termId", registerAccount.TermId },
                    { "establishmentId", registerAccount.EstablishmentId },
                    { "integratorId",registerAccount.IntegratorId } } }
                };

                logger.WriteMessage("TecBan: Register", JsonConvert.SerializeObject(payload), MethodBase.GetCurrentMethod(), null);

                // The claims are serialized to JSON and signed. The resulting JWT goes in the
                // Authorization header as a Bearer token.
                var token = CreateToken(JsonConvert.SerializeObject(objToken));

                var client = new RestClient(new Uri(tecBanConfig.ApiUrl));
                client.AddDefaultHeader("Content-Type", "application/json");
                client.AddDefaultHeader("Authorization", "Bearer " + token);
                var request = new RestRequest("/register", Method.Post);
                request.AddParameter("application/json", payload, ParameterType.RequestBody);

                // A synchronous call. A non-success status is handled below; the response body
                // becomes the exception message.
                RestResponse response = client.Execute(request);

                if (!response.IsSuccessful)
                {
                    logger.WriteError(null, "TecBan: Register", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                    throw new Exception(response.Content);
                }

                var register = JsonHelper.Deserialize<Register>(response.Content);
                logger.WriteMessage("TecBan: Register", response.Content, MethodBase.GetCurrentMethod(), null);

                // The returned QrCode text is replaced by a 250x250 Base64 QR image of itself. An
                // empty code stays empty.
                register.QrCode = GetQrCode(register.QrCode);

                // Amount is parsed straight from the cents string, without the division by 100
                // used in validation. InternalTransactionId and Uuid both take the uuid from the
                // partner's response.
                CashWithdraw cashWithdraw = new CashWithdraw
                {
                    InstallID = this.installAttributes.ClientId,
                    InternalTransactionId = register.Uuid,
                    Amount = decimal.Parse(amount),
                    Status = CashWithdrawStatusEnum.WaitingValidation,
                    Uuid = register.Uuid,
                    ResponseCode = "00"
                };

                // Records the withdrawal as WaitingValidation. The stored record is not returned;
                // callers get the partner's response.
                AddWithdrawIntention(cashWithdraw);

                return register;
            }
            catch (Exception ex)
            {
                logger.WriteError(null, "TecBan: Register", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod());
                throw new Exception(ex.Message);
            }
        }
        public Verify Verify(string uuid)
        {
            try
            {
                // The same JSON string is used both as the request body and as the JWT payload.
                var payload = JsonConvert.SerializeObject(new { uuid = uuid });
                logger.WriteMessage("TecBan: Verify", payload, MethodBase.GetCurrentMethod(), null);
                var token = CreateToken(payload);

                var client = new RestClient(new Uri(tecBanConfig.ApiUrl));
                client.AddDefaultHeader("Content-Type", "application/json");
                client.AddDefaultHeader("Authorization", "Bearer " + token);
                var request = new RestRequest("/verify", Method.Post);
                request.AddParameter("application/json", payload, ParameterType.RequestBody);

                RestResponse response = client.Execute(request);
                if (!response.IsSuccessful)
                {
                    logger.WriteError(null, "TecBan: Verify", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                    throw new Exception(response.Content);
                }

                Verify verify = JsonHelper.Deserialize<Verify>(response.Content);
                logger.WriteMessage("TecBan: Verify", response.Content, MethodBase.GetCurrentMethod(), null);

                return verify;
            }
            catch (Exception ex)
            {
                logger.WriteError(null, "TecBan: Verify", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod());
                throw new Exception(ex.Message);
            }
        }

        public Confirm Confirm(string uuid, string responseCode)
        {
            try
            {
                // Like Verify: the body and the token payload are the same JSON, here holding the
                // uuid and the caller's response code.
                var payload = JsonConvert.SerializeObject(new { uuid = uuid, responseCode = responseCode });
                logger.WriteMessage("TecBan: Confirm", payload, MethodBase.GetCurrentMethod(), null);
                var token = CreateToken(payload);

                var client = new RestClient(new Uri(tecBanConfig.ApiUrl));
                client.AddDefaultHeader("Content-Type", "application/json");
                client.AddDefaultHeader("Authorization", "Bearer " + token);
                var request = new RestRequest("/confirm", Method.Post);
                request.AddParameter("application/json", payload, ParameterType.RequestBody);

                RestResponse response = client.Execute(request);
                if (!response.IsSuccessful)
                {
                    logger.WriteError(null, "TecBan: Confirm", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                    throw new Exception(response.Content);
                }

                Confirm confirm = JsonHelper.Deserialize<Confirm>(response.Content);
                logger.WriteMessage("TecBan: Confirm", response.Content, MethodBase.GetCurrentMethod(), null);

                return confirm;
            }
            catch (Exception ex)
            {
                logger.WriteError(null, "TecBan: Confirm", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod());
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The parameter receives the QR text from the register response. Null or empty text
        /// returns an empty string instead of rendering an image.
        /// </summary>
        private string GetQrCode(string uuid)
        {

            if (String.IsNullOrEmpty(uuid))
            {
                return String.Empty;
            }
            return Utils.BarcodeHelper.GetBase64QRcode(uuid, 250, 250);
        }

        /// <summary>
        /// Reads PublicRsaKey as a PEM key pair and signs with its private half. A PEM that does
        /// not read as a key pair yields null and throws.
        /// </summary>
        public string CreateToken(string payload)
        {
            using (var txtreader = new StringReader(tecBanConfig.PublicRsaKey))
            {
                var kp = new PemReader(txtreader).ReadObject() as AsymmetricCipherKeyPair;
                if (kp == null)
                    throw new Exception("Could not read RSA private key");

                var privateKey = kp.Private as RsaPrivateCrtKeyParameters;
                RSAParameters rsaParams = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(privateKey);

                using (var cspRsa = new RSACryptoServiceProvider())
                {
                    cspRsa.ImportParameters(rsaParams);

                    var headers = new Dictionary<string, object>();
                    // These extra header fields go alongside typ. The alg header comes from the
                    // RS256 encoding.
                    headers.Add("partner", "YOUR_PARTNER_ID");
                    headers.Add("versionKey", "1");
                    headers.Add("typ", "JWT");
                    return Jose.JWT.Encode(payload, cspRsa, Jose.JwsAlgorithm.RS256, headers);
                }
            }
        }

        /// <summary>
        /// Accepts the same configured PEM as a key pair or a bare RSA public key, and validates the
        /// RS256 signature while decoding.
        /// </summary>
        public string DecodeToken(string token)
        {
            using (var txtreader = new StringReader(tecBanConfig.PublicRsaKey))
            {
                var pemObject = new PemReader(txtreader).ReadObject();
                // Takes the public half of a key pair, or falls back to a PEM that reads directly
                // as RSA key parameters.
                var kp = (pemObject as AsymmetricCipherKeyPair)?.Public as RsaKeyParameters ?? pemObject as RsaKeyParameters;
                if (kp == null)
                    throw new Exception("Could not read RSA public key");

                var publicKey = kp;
                RSAParameters rsaParams = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(publicKey);

                using (var cspRsa = new RSACryptoServiceProvider())
                {
                    cspRsa.ImportParameters(rsaParams);
                    // Jose.JWT.Decode throws when the signature does not verify against this key.
                    // On success it returns the payload string.
                    return Jose.JWT.Decode(token, cspRsa, Jose.JwsAlgorithm.RS256);
                }
            }
        }


        /// <summary>
        /// Reads its own certificate setting on every call. The message is taken as ASCII bytes and
        /// the signature as Base64 text, with SHA-256 and PKCS#1 v1.5.
        /// </summary>
        public static bool VerifySignedData(string message, string signed)
        {

            string publicKeyP = Configuration.GetString("TecBan:SaquePix:PublicCertTecBan");

            using (var txtreader = new StringReader(publicKeyP))
            {
                // Only a PEM that reads as RSA key parameters passes. Any other object, or a key
                // pair, comes back null from the cast and throws.
                var kp = new PemReader(txtreader).ReadObject() as RsaKeyParameters;
                if (kp == null)
                    throw new Exception("Could not read RSA public key");

                var publicKey = kp;
                RSAParameters rsaParams = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(publicKey);

                using (var cspRsa = new RSACryptoServiceProvider())
                {
                    cspRsa.ImportParameters(rsaParams);

                    return cspRsa.VerifyData(Encoding.ASCII.GetBytes(message), Convert.FromBase64String(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
        }


        /// <summary>
        /// Errors are only logged, so callers never learn that the email failed.
        /// </summary>
        public void SendEmailJoinTecBan(TecBanMail mailTecBan)
        {
            try
            {
                // Each placeholder is replaced with HTML-encoded form data. A placeholder missing
                // from the template is simply left out.
                var body = Utils.Application.GetEmailTemplate("Partners\\UpStoreTecBanCadastro.html", installAttributes.SourceId);

                body = body.Replace("[Cnpj]", System.Net.WebUtility.HtmlEncode(mailTecBan.Cnpj));
                body = body.Replace("[RazaoSocial]", System.Net.WebUtility.HtmlEncode(mailTecBan.OfficialName));
                body = body.Replace("[Fantasia]", System.Net.WebUtility.HtmlEncode(mailTecBan.AltenativeName));
                body = body.Replace("[Segmento]", System.Net.WebUtility.HtmlEncode(mailTecBan.Segment));
                body = body.Replace("[EnderecoCompleto]", System.Net.WebUtility.HtmlEncode(mailTecBan.Address));
                body = body.Replace("[CEP]", System.Net.WebUtility.HtmlEncode(mailTecBan.Zipcode));
                body = body.Replace("[Complemento]", System.Net.WebUtility.HtmlEncode(mailTecBan.Complement));
                body = body.Replace("[Cidade]", System.Net.WebUtility.HtmlEncode(mailTecBan.City));
                body = body.Replace("[Estado]", System.Net.WebUtility.HtmlEncode(mailTecBan.StateUF));
                body = body.Replace("[Número]", System.Net.WebUtility.HtmlEncode(mailTecBan.StreetNumber));
                body = body.Replace("[Bairro]", System.Net.WebUtility.HtmlEncode(mailTecBan.Quarter));
                body = body.Replace("[Logradouro]", System.Net.WebUtility.HtmlEncode(mailTecBan.StreetName));
                body = body.Replace("[NomeDoResponsavel]", System.Net.WebUtility.HtmlEncode(mailTecBan.Name));
                body = body.Replace("[EmailDoResponsavel]", System.Net.WebUtility.HtmlEncode(mailTecBan.Email));
                body = body.Replace("[TelefoneDoResponsavel]", System.Net.WebUtility.HtmlEncode(mailTecBan.Phone));
                body = body.Replace("[CnpjFavorecido]", System.Net.WebUtility.HtmlEncode(mailTecBan.CnpjFavored));
                body = body.Replace("[FavorecidoDaContaBancária]", System.Net.WebUtility.HtmlEncode(mailTecBan.BankAccountPayee));
                body = body.Replace("[Banco]", System.Net.WebUtility.HtmlEncode(mailTecBan.Bank));
                body = body.Replace("[Agencia]", System.Net.WebUtility.HtmlEncode(mailTecBan.Agency));
                body = body.Replace("[DigitoAgencia]", System.Net.WebUtility.HtmlEncode(mailTecBan.AgencyDigit));
                body = body.Replace("[Conta]", System.Net.WebUtility.HtmlEncode(mailTecBan.Account));
                body = body.Replace("[DigitoConta]", System.Net.WebUtility.HtmlEncode(mailTecBan.AccountDigit));

                // Base settings come from app settings. The sender is the install's redirect
                // address, and the two recipients are fixed.
                var emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new System.Net.Mail.MailAddress(RalsaZo.Utils.Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress("withdraw-signup@partner.example"));
                emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress("partners-team@company.example"));

                // The list stays empty; it exists only to satisfy SendEmail's signature.
                List<System.Net.Mail.Attachment> attachmentList = new List<System.Net.Mail.Attachment>();

                var subject = "[" + Utils.Application.GetApplicationName(installAttributes.SourceId) + "] Novo pedido de cadastro no TecBan";
                Utils.Application.SendEmail(logger, emailConfig, subject, body, true, attachmentList);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro no método SendEmailJoinTecBan()", null, MethodBase.GetCurrentMethod());
            }
        }
    }
}
