/*
 * Builds a payment transaction for an UpStore order, sends it to the BCash payment gateway as a
 * form-encoded POST with an OAuth-style Authorization header, and turns the gateway's reply into
 * an UpStoreTransactionResult. CreateUpStoreTransaction drives the whole flow. Private Cast
 * helpers map the order's user, address, items and card into gateway models. Two mapping methods
 * translate gateway status codes and payment method IDs into UpStore enums. Failures from the
 * moment the request is sent are caught and returned as results with Error status instead of being
 * rethrown.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using RalsaZo.Library;
using System.IO;
using System.Globalization;
using RalsaZo.Models.UpStore;
using RalsaZo.Models.Partners.BCash;
using RalsaZo.Library.Extensions;
using Newtonsoft.Json;
using System.Net;
using System.Reflection;
using System.Web;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;

#endregion

namespace RalsaZo.Business.Partners.PaymentGateway
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Holds no state besides the two readonly dependencies set in the constructor.
    /// </summary>
    public class BCashBusiness
    {
        #region Local

        #region Properties

        /// <summary>
        /// Only its Domain is read, to build the notification URL sent with each transaction.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Used only on the failure paths of CreateUpStoreTransaction; a successful call logs
        /// nothing.
        /// </summary>
        private readonly ILogger logger;

        #endregion

        #endregion

        #region Builder

        public BCashBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds, sends and interprets one transaction. The mapping runs before the try block, so
        /// an exception there (for example from a null user or address) reaches the caller. From
        /// sending onward, every outcome is returned as a result carrying the order ID.
        /// </summary>
        public UpStoreTransactionResult CreateUpStoreTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            BcashTransaction transactiond = new BcashTransaction();

            transactiond.Buyer = CastUserToBcashBuyer(order.User);
            // The buyer must exist before this line, because the address is set on the instance
            // returned by CastUserToBcashBuyer.
            transactiond.Buyer.Address = CastAddressToBcashBuyerAddress(order.Address);
            transactiond.Products = new List<BcashProduct>();
            foreach (var item in order.Items)
            {
                transactiond.Products.Add(CastItemToBcashProduct(item));
            }

            // The method ID travels as text; the same ID later sets PaymentMethod in the result
            // through GetPaymentMethod.
            transactiond.PaymentMethod = new BcashPaymentMethod { Code = paymentInformation.PaymentMethodID.ToString() };
            // Card data is attached only when a card number is present; otherwise CreditCard is
            // left untouched.
            if (!string.IsNullOrEmpty(paymentInformation.CreditCardNumber))
            {
                transactiond.CreditCard = CastPaymentToBcashCreditCard(paymentInformation);
            }
            // Formats zero with the "00.00" pattern and en-US culture, giving "00.00", so the
            // decimal separator is a dot whatever the server culture.
            transactiond.Discount = 0.ToString("00.00", new CultureInfo("en-US"));
            transactiond.OrderId = order.OrderID.ToString();
            transactiond.Installments = paymentInformation.Installments.ToString();
            transactiond.PlatformId = Configuration.GetString("BCash.PlatformID");
            transactiond.SellerMail = order.UpStore.BCashConfiguration.Account;
            transactiond.AcceptedContract = "S";
            transactiond.ViewedContract = "S";
            transactiond.Currency = "BRL";
            transactiond.CampaignId = "0";
            // Uses the same format as the discount: a shipping value of 5.5 becomes "05.50" and
            // 123.4 becomes "123.40". The pattern pads to two integer digits but never truncates.
            transactiond.Freight = order.ShippingOption.Value.ToString("00.00", new CultureInfo("en-US"));
            transactiond.FreightType = order.ShippingOption.Method.ToString();
            // A per-install callback URL, built from installAttributes.Domain.
            transactiond.URLNotification = "https://" + installAttributes.Domain + ".ralsazo.com" + "/UPStore/Bcash/Notification";

            // Serves as oauth_consumer_key in both the signature base and the header.
            string TransactionKey = Configuration.GetString("BCash.DefaultTransactionKey");

            #region Header Authorization

            // Unix time in milliseconds. It is the oauth_timestamp and also part of the nonce
            // input.
            var milliseconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            ASCIIEncoding ae = new ASCIIEncoding();
            var randomBytes = new byte[4];
            using (var randomGenerator = RandomNumberGenerator.Create())
            {
                randomGenerator.GetBytes(randomBytes);
            }
            // Maps four random bytes into 123400..9999998. The modulus 9876599 yields 0..9876598,
            // and then the offset is added; a raw value of 10 gives 123410.
            var randomNumber = 123400 + (int)(BitConverter.ToUInt32(randomBytes, 0) % (9999999 - 123400));
            // The nonce input is the random number's digits directly followed by the timestamp's
            // digits.
            byte[] bytes = ae.GetBytes(randomNumber.ToString() + milliseconds.ToString());
            MD5 md5 = new MD5CryptoServiceProvider();
            // Hex-encoding the 16-byte hash below yields a 32-character lowercase nonce, used
            // unchanged in the signature base and the header.
            byte[] hashValue = md5.ComputeHash(bytes);

            var stringBuilder = new StringBuilder();
            for (var i = 0; i < hashValue.Length; i++)
            {
                stringBuilder.Append(hashValue[i].ToString("x2"));
            }

            // Parameters are joined in alphabetical key order in query-string form. The signature
            // is simply this string Base64-encoded, with no key or hash applied.
            var plainTextSignatureBase = "oauth_consumer_key=" + TransactionKey + "&oauth_nonce=" + stringBuilder + "&oauth_signature_method=PLAINTEXT&oauth_timestamp=" + milliseconds + "&oauth_version=1.0";
            var signature = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(plainTextSignatureBase));

            // The whole line, header name included, is passed to Headers.Add, which splits it at
            // the first colon into name and value.
            var plainTextAuthorizationHeader = "Authorization: OAuth realm=https://api.bcash.com.br/service/createTransaction/json/" +
                                               ",oauth_consumer_key=" + TransactionKey +
                                               ",oauth_nonce=" + stringBuilder +
                                               ",oauth_signature=" + signature +
                                               ",oauth_signature_method=PLAINTEXT" +
                                               ",oauth_timestamp=" + milliseconds +
                                               ",oauth_version=1.0";

            #endregion

            //Criar o objeto que irá ser convertido pra json e ser enviado como postData

            SortedList postData = new SortedList();

            // The full payload, card included, is serialized first for sending. The card is then
            // nulled just long enough to produce logData and restored afterwards, so the
            // transaction object ends as it began.
            var data = JsonConvert.SerializeObject(transactiond);
            var creditCard = transactiond.CreditCard;
            transactiond.CreditCard = null;
            // logData is what reaches the logs and the result's Request field, so card details
            // stay out of both.
            var logData = JsonConvert.SerializeObject(transactiond);
            transactiond.CreditCard = creditCard;
            // SortedList orders entries by key, so the form body always comes out as data, encode,
            // version, whatever the insertion order.
            postData.Add("data", data);
            postData.Add("version", "1.0");
            postData.Add("encode", "UTF-8");

            // Each pair is followed by "&", so the body reads "data=...&encode=UTF-8&version=1.0&"
            // with a trailing ampersand.
            string formData = "";
            foreach (DictionaryEntry p in postData)
            {
                // Values are URL-encoded with the process default encoding, and the whole body is
                // then converted to UTF-8 bytes below.
                string value = HttpUtility.UrlEncode(p.Value.ToString(), System.Text.Encoding.Default);
                formData += p.Key + "=" + value + "&";
            }

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(formData);
            string transactionUrl = Configuration.GetString("BCash.TransactionURL");
            WebRequest _webrequest = WebRequest.Create(transactionUrl);
            _webrequest.Method = "POST";
            _webrequest.Headers.Add(plainTextAuthorizationHeader);
            _webrequest.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must equal the byte count written to the request stream below.
            _webrequest.ContentLength = buffer.Length;

            try
            {
                // A failure while opening or writing the stream lands in the WebException catch,
                // as one from GetResponse does.
                using (var _datastream = _webrequest.GetRequestStream())
                {
                    _datastream.Write(buffer, 0, buffer.Length);
                }
                // GetResponse throws WebException for non-success HTTP codes, so this branch only
                // sees successful replies.
                using (var responseStream = _webrequest.GetResponse().GetResponseStream())
                {
                    if (responseStream == null)
                    {
                        throw new InvalidOperationException(
                            "Response stream do CreateTransaction BCash está nulo");
                    }
                    // The reply is decoded as Windows-1252 text before JSON parsing.
                    using (var tReader = new StreamReader(responseStream, Encoding.GetEncoding(1252)))
                    {
                        BcashResult resultd = JsonConvert.DeserializeObject<BcashResult>(tReader.ReadToEnd());

                        #region Print Transaction result

                        // A value of order.Status that Enum.Parse cannot read throws
                        // ArgumentException, which the final catch turns into an Error result.
                        var transactionResult = new UpStoreTransactionResult
                        {
                            OrderID = order.OrderID,
                            OrderStatus = (UpStoreOrderStatusEnum)Enum.Parse(typeof(UpStoreOrderStatusEnum), order.Status),
                            TransactionID = resultd.TransactionId.ToString(),
                            Status = ConvertTransactionStatusToUpStoreTransactionStatus(resultd.Status),
                            PaymentLink = resultd.PaymentLink ?? string.Empty,
                            PaymentProvider = UpStorePaymentProvidersEnum.BCash,
                            PaymentMethod = GetPaymentMethod(paymentInformation),
                            Installments = paymentInformation.Installments,
                            Request = logData
                        };

                        #endregion

                        return transactionResult;
                    }
                }
            }
            catch (WebException e)
            {
                // Response is null when no HTTP reply arrived at all. In that case only the
                // exception message is returned, and logData is logged alongside it.
                var httpResponse = (HttpWebResponse)e.Response;
                if (httpResponse == null)
                {
                    logger.WriteError(e, "Erro na criação de transação BCASH", logData,
                        MethodInfo.GetCurrentMethod());

                    return new UpStoreTransactionResult
                    {
                        OrderID = order.OrderID,
                        ErrorMessage = e.Message,
                        Status = UpStoreTransactionStatusEnum.Error
                    };
                }
                // The numeric status code prefixes every error message built from here on.
                int statusCode = (int)httpResponse.StatusCode;
                using (var responseStream = httpResponse.GetResponseStream())
                {
                    if (responseStream == null)
                    {
                        var errorMessage =
                            $"Ocorreu um erro no processo de criação de transação do BCash: {statusCode} - {e.Message}";

                        logger.WriteError(null, $"{errorMessage} || Stream vazio", null,
                            MethodInfo.GetCurrentMethod());

                        return new UpStoreTransactionResult
                        {
                            OrderID = order.OrderID,
                            ErrorMessage = errorMessage,
                            Status = UpStoreTransactionStatusEnum.Error
                        };
                    }
                    // The error body is read with the same code page as successful replies.
                    using (var reader = new StreamReader(responseStream, Encoding.GetEncoding(1252)))
                    {
                        var response = reader.ReadToEnd();
                        BcashErrorList errorList = null;
                        // A body that is not JSON of the expected shape leaves errorList null, and
                        // the message then falls back to the status code plus the exception text.
                        try
                        {
                            errorList = JsonConvert.DeserializeObject<BcashErrorList>(response);
                        }
                        catch (JsonException)
                        {
                        }

                        // The raw body is logged before any interpretation, so the gateway's exact
                        // reply is kept even when it is not valid error JSON.
                        logger.WriteError(null, $"{statusCode} - {response} /r/n {logData}", null,
                            MethodInfo.GetCurrentMethod());

                        var errorMessageBuilder = new StringBuilder();

                        if (errorList?.list != null)
                        {
                            // Each gateway error becomes "[code] description<br/>" with its
                            // description URL-decoded. For example, code 5 with "Invalid+card"
                            // gives "[5] Invalid card<br/>".
                            foreach (var error in errorList.list)
                            {
                                errorMessageBuilder.AppendFormat("[{0}] {1}<br/>", error.Code,
                                    HttpUtility.UrlDecode(error.Description));
                            }
                        }
                        else
                        {
                            errorMessageBuilder.Append($"{statusCode} - {e.Message}");
                        }

                        logger.WriteError(null, $"{statusCode} - {errorMessageBuilder} /r/n {logData}", null,
                          MethodInfo.GetCurrentMethod());

                        return new UpStoreTransactionResult
                        {
                            OrderID = order.OrderID,
                            ErrorMessage = errorMessageBuilder.ToString(),
                            Status = UpStoreTransactionStatusEnum.Error
                        };
                    }
                }
            }
            catch (Exception Exp)
            {
                // Catches anything else raised inside the try and reports the exception message.
                // This includes the InvalidOperationException for a null stream, JSON failures on
                // a success reply and Enum.Parse failures.
                logger.WriteError(Exp, $"Erro na criação de transação BCASH", logData,
                    MethodInfo.GetCurrentMethod());

                return new UpStoreTransactionResult
                {
                    OrderID = order.OrderID,
                    ErrorMessage = (Exp.Message),
                    Status = UpStoreTransactionStatusEnum.Error
                };
            }
        }

        /// <summary>
        /// Maps gateway status codes: 1 or 2 become Approved, 3 or 4 become Pending, and any other
        /// value, including 0 and negatives, becomes Refused.
        /// </summary>
        private UpStoreTransactionStatusEnum ConvertTransactionStatusToUpStoreTransactionStatus(int status)
        {
            switch (status)
            {
                case 1:
                case 2:
                    return UpStoreTransactionStatusEnum.Approved;
                case 3:
                case 4:
                    return UpStoreTransactionStatusEnum.Pending;
                default:
                    return UpStoreTransactionStatusEnum.Refused;
            }
        }

        /// <summary>
        /// The seven listed IDs count as credit card and 10 as boleto. Every other ID, unknown ones
        /// included, falls through to DebitBankTransfer.
        /// </summary>
        public UpStorePaymentMethodsEnum GetPaymentMethod(UpStorePaymentInformation paymentInformation)
        {
            switch (paymentInformation.PaymentMethodID)
            {
                case 1:
                case 2:
                case 37:
                case 45:
                case 55:
                case 56:
                case 63:
                    return UpStorePaymentMethodsEnum.CreditCard;
                case 10:
                    return UpStorePaymentMethodsEnum.Boleto;
                default:
                    return UpStorePaymentMethodsEnum.DebitBankTransfer;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Both CNPJ and CPF are copied after RemoveSpecialCharacters. FullNamePerson becomes the
        /// buyer's Name and FullName the CompanyName.
        /// </summary>
        private BcashBuyer CastUserToBcashBuyer(UpStoreUser user)
        {
            var buyer = new BcashBuyer();

            buyer.CNPJ = user.CNPJ.RemoveSpecialCharacters();
            buyer.CPF = user.CPF.RemoveSpecialCharacters();
            buyer.Name = user.FullNamePerson;
            buyer.CompanyName = user.FullName;
            buyer.Email = user.Email;
            if (!string.IsNullOrEmpty(user.PhoneNumber))
            {
                // Length is measured on the raw, formatted number. "(11) 91234-5678" has 15
                // characters and goes to CellPhone, while "(11) 1234-5678" has 14 and goes to
                // Phone; at most one of the two is set.
                if (user.PhoneNumber.Length > 14)
                    buyer.CellPhone = user.PhoneNumber.RemoveSpecialCharacters(true);
                else
                    buyer.Phone = user.PhoneNumber.RemoveSpecialCharacters(true);
            }
            return buyer;
        }

        /// <summary>
        /// Every field passes through RemoveSpecialCharacters. Only Complement is skipped when null
        /// or empty, which leaves the gateway field unset.
        /// </summary>
        private BcashBuyerAddress CastAddressToBcashBuyerAddress(UpStoreAddress address)
        {
            var bcashAddress = new BcashBuyerAddress();

            bcashAddress.Address = address.Street.RemoveSpecialCharacters();
            bcashAddress.City = address.City.RemoveSpecialCharacters();
            if (!string.IsNullOrEmpty(address.Complement))
            {
                bcashAddress.Complement = address.Complement.RemoveSpecialCharacters();
            }
            bcashAddress.Neighborhood = address.District.RemoveSpecialCharacters();
            bcashAddress.Number = address.Number.RemoveSpecialCharacters();
            bcashAddress.State = address.State.RemoveSpecialCharacters();
            bcashAddress.ZipCode = address.ZipCode.RemoveSpecialCharacters();
            return bcashAddress;
        }

        /// <summary>
        /// Quantity and product ID are sent as text, and the unit value uses the "00.00" en-US
        /// pattern, so 7.5 becomes "07.50".
        /// </summary>
        private BcashProduct CastItemToBcashProduct(UpStoreOrderItem item)
        {
            return new BcashProduct
            {
                Amount = item.Quantity.ToString(),
                Code = item.Product.ProductID.ToString(),
                Description = Text.FormatTextForUrl(item.Product.Name, true),
                Value = Convert.ToDecimal(item.UnitValue).ToString("00.00", new CultureInfo("en-US")),
            };
        }

        /// <summary>
        /// The holder name and card number are cleaned with RemoveSpecialCharacters; the expiry
        /// month, expiry year and security code are copied as given.
        /// </summary>
        private BcashCreditCard CastPaymentToBcashCreditCard(UpStorePaymentInformation payment)
        {
            return new BcashCreditCard
            {
                Holder = payment.CreditCardHolder.RemoveSpecialCharacters(),
                MaturityMonth = payment.CreditCardExpiryMonth,
                MaturityYear = payment.CreditCardExpiryYear,
                Number = payment.CreditCardNumber.RemoveSpecialCharacters(),
                SecurityCode = payment.CreditCardSecurityCode,
            };
        }


        #endregion
    }
}
