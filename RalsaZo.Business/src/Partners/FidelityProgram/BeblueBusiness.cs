/*
 * Links point-of-sale coupons to an external cashback partner over a JSON REST API, on top of a
 * shared fidelity-program integration base class. The constructor reads the partner's stored
 * configuration JSON, whose store key later goes into new sales, and CompanySave writes that
 * configuration back together with the linked payment type. SendSale either finishes a partner
 * sale opened during payment (PUT) or posts a new completed one (POST), using PrepareSaleSend to
 * build the payload from the coupon and its invoice JSON, then records partner transactions.
 * TokenGeneration and TokenValidation request an SMS code and authorize a partner payment, and the
 * cancel methods issue DELETE calls. GetApiClient and RestRequestGenerate override the base hooks
 * that build the HTTP client and each request, and NonError turns a partner error body into an
 * exception.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Beblue;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;

using ErpPartnersEnum = RalsaZo.Models.Partners.PartnersEnum;
using RalsaZo.Business.Financial;

namespace RalsaZo.Business.Partners.FidelityProgram
{
    public class BeblueBusiness : FidelityProgramIntegrationBusiness
    {
        /// <summary>
        /// Filled once in the constructor, so a CompanySave on this same instance does not change
        /// the StoreKey that PrepareSaleSend puts into new sales.
        /// </summary>
        readonly BeblueCompanyConfiguration beblueCompany;
        public BeblueBusiness(InstallAttributes installAttributes, ILogger logger)
        : base(installAttributes, logger, ErpPartnersEnum.Beblue)
        {
            beblueCompany = JsonHelper.Deserialize<BeblueCompanyConfiguration>(this.fidelityCompanyConfig.ConfigJson);
        }

        /// <summary>
        /// Reads the same stored JSON as the constructor, but into Company, so only fields whose
        /// JSON names match Company get values.
        /// </summary>
        public override Company CompanyGet()
        {
            return JsonHelper.Deserialize<Company>(this.fidelityCompanyConfig.ConfigJson);
        }

        /// <summary>
        /// Login, Password, IdStore and IdClient are ignored; contractID becomes the StoreKey. The
        /// payment type is saved before its id is copied into the configuration, and Success
        /// mirrors whether that payment type is active.
        /// </summary>
        public override CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null)
        {
            var paymentType = this.SavePaymentType(this.partnersEnum);
            var enabled = paymentType.Active.ToString();

            new PaymentTypeBusiness(this.installAttributes, this.logger).Save(paymentType);

            var beblueCompanyConfig = this.CreateCompanyConfiguration<BeblueCompanyConfiguration>(paymentType, enabled);
            beblueCompanyConfig.StoreKey = contractID;

            var configJson = JsonHelper.Serialize(beblueCompanyConfig);
            new PartnersBusiness(this.installAttributes, this.logger).CompanyPartnerConfigSave(this.partnersEnum, configJson, active: paymentType.Active);

            return new CompanySuccess { Success = paymentType.Active, StoreKey = contractID };
        }

        public override Client ClientGet(ClientRequest request)
        {
            throw new NotImplementedException();
        }

        public override Client ClientSave(ClientRequest request)
        {
            throw new NotImplementedException();
        }

        public override SaleFidelity SaleGet()
        {
            throw new NotImplementedException();
        }

        public override SaleFidelity SalePost<T>(T request)
        {
            // Only SaleId is read from the reply; Success is set to true unconditionally once a
            // result is returned.
            BeblueSaleReceive resultado = GetResponseAPI<BeblueSaleReceive, T>("sales", Method.Post, request);

            var sale = new SaleFidelity
            {
                SaleId = resultado.SaleId,
                Success = true,
            };

            return sale;
        }

        /// <summary>
        /// Finishes a sale already open at the partner by its partner sale id; SendSale uses it for
        /// sales paid through the partner.
        /// </summary>
        protected BeblueFinishSaleReceive SalePut(BeblueSaleInfo request, string saleID)
        {
            return GetResponseAPI<BeblueFinishSaleReceive, BeblueSaleInfo>($"sales/{saleID}", Method.Put, request);
        }

        /// <summary>
        /// id is the local transaction id. Returns null when no transaction for this partner
        /// exists, otherwise cancels by the stored ExternalReference (the partner sale id) and
        /// records a copy of the transaction with the final flag true, where SendSale passes false.
        /// </summary>
        public override SaleFidelity SaleCancel(string id, Coupon coupon = null)
        {
            var partnerTransaction = new PartnerTransactionDataAccess(this.installAttributes, this.logger).GetByTransactionID(ErpPartnersEnum.Beblue, id);
            if (partnerTransaction == null)
            {
                return null;
            }

            BeblueNotifyOrderCancelationReceive resultado = GetResponseAPI<BeblueNotifyOrderCancelationReceive, object>($"sales/{partnerTransaction.ExternalReference}", Method.Delete, null);

            var sale = new SaleFidelity
            {
                SaleId = resultado.SaleId,
                Message = resultado.Status,
            };

            CreatePartnerTransaction(partnerTransaction.TransactionID, partnerTransaction.ExternalReference, partnerTransaction.CouponID, partnerTransaction.TransactionCpfCnpj, partnerTransaction.SaleOrderPaymentID, partnerTransaction.PaymentExternalCode, partnerTransaction.IsPayed, true);

            return sale;
        }

        public override SaleFidelity PaymentCancel(string saleId, string paymentId)
        {
            // Cancels one payment of a partner sale; unlike SaleCancel it records no local
            // transaction.
            BeblueNotifyOrderCancelationReceive resultado = GetResponseAPI<BeblueNotifyOrderCancelationReceive, object>($"/sales/{saleId}/payments/{paymentId}", Method.Delete, null);

            var sale = new SaleFidelity
            {
                SaleId = resultado.SaleId,
                Message = resultado.Status,
            };

            return sale;
        }

        /// <summary>
        /// Posts to the same "sales" endpoint as SalePost but with the notify types, and returns
        /// the partner's reply unchanged.
        /// </summary>
        public BeblueNotifySaleReceive NotifySale(BeblueNotifySaleSend beblueSale)
        {
            return this.GetResponseAPI<BeblueNotifySaleReceive, BeblueNotifySaleSend>("sales", Method.Post, beblueSale);
        }

        public override TokenFidelity TokenGeneration(TokenFidelityRequest request)
        {
            // TaxId goes straight into the URL path; the reply body itself is not used.
            var resultRequest = GetResponseAPI<BeblueSendSMSTokenReceive, object>($"sales/payments/sendSmsCode/{request.TaxId}", Method.Get, null);

            // GetResponseAPI throws on any unsuccessful reply, so getting here means the partner
            // accepted the request, whether its reply has a body or is empty (null).
            return new TokenFidelity { StatusCode = System.Net.HttpStatusCode.OK };
        }

        public override TokenFidelity TokenValidation(TokenFidelityRequest request)
        {
            // request.Credentials must be non-null, since every credential field is read from it.
            var authorization = new BeblueUserAuthorization
            {
                paymentReference = request.PaymentReference,
                metadata = request.Metadata,
                type = request.Type,
                amount = request.Amount,
                credentials = new BeblueUserAuthorizationCredentials
                {
                    user = request.Credentials.User,
                    password = request.Credentials.Password,
                    code = request.Credentials.Code,
                },
            };

            string url;

            // A password selects the password authorization route keyed by OperationID; without
            // one the SMS-code route keyed by PartnerSaleID is used. Example: Password "" with
            // Code "1234" posts to sales/{PartnerSaleID}/payments/smsCode.
            if (!string.IsNullOrEmpty(authorization.credentials.password))
            {
                url = $"sales/{request.OperationID}/payments";
            }
            else
            {
                url = $"sales/{request.PartnerSaleID}/payments/smsCode";
            }

            var resultRequest = GetResponseAPI<BeblueUserAuthorizationReceive, BeblueUserAuthorization>(url, Method.Post, authorization);

            // PaymentID becomes PaymentExternalCode, the value PrepareSaleSend later sends as each
            // payment's paymentId.
            return new TokenFidelity
            {
                PaymentExternalCode = resultRequest.PaymentID,
                Nsu = resultRequest.Nsu,
                Status = resultRequest.Status,
                Date = resultRequest.Date,
                Type = resultRequest.Type,
                Message = resultRequest.Message
            };
        }

        protected override RestClient GetApiClient(string userIdentifier = null)
        {
            // Every request carries the program's api-key header; userIdentifier is ignored.
            var client = new RestClient(this.fidelityProgramConfig.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("api-key", this.fidelityProgramConfig.ApiKey);

            return client;
        }

        protected override RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null)
        {
            // A null request, as passed for the GET and DELETE calls, produces a request with no
            // body; otherwise the body is first serialized with JsonHelper and then handed to
            // AddJsonBody as a string.
            var restRequest = new RestRequest(url, method);
            if (request != null)
            {
                var serializedRequest = JsonHelper.Serialize(request);
                restRequest = restRequest.AddJsonBody(serializedRequest);
            }

            return restRequest;
        }

        public override SaleFidelity SendSale(Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null)
        {
            SaleFidelity result;

            // The "FENNOVIO-BEBLUE" alias marks a payment made through the partner. If one is present,
            // the sale already opened at the partner is finished with a PUT and one transaction is
            // recorded per partner payment. Otherwise a new completed sale is posted, and its id
            // is saved on the coupon for later reads.
            if (coupon.Payments.Where(x => x.PaymentType.EcfAlias == "FENNOVIO-BEBLUE").ToList().Count > 0)
            {
                // The partner sale id comes from the BebluePayment stored in
                // PartnerDataResponseJson when the payment was authorized.
                var saleSend = PrepareSaleSend<BeblueFinishSaleSend>(coupon, invoiceJson);

                BeblueFinishSaleReceive sale = this.SalePut(saleSend.FinishSale, saleSend.SaleId);

                result = new SaleFidelity
                {
                    SaleId = sale.SaleId,
                    Message = sale.Status,
                    Success = true,
                };

                // One transaction per partner payment, each tied to the sale id returned by the
                // PUT.
                foreach(var couponPayment in coupon.Payments.Where(x => x.PaymentType.EcfAlias == "FENNOVIO-BEBLUE").ToList())
                {
                    CreatePartnerTransaction(coupon.OfflineID, result.SaleId, coupon.CouponID, couponPayment.TransactionCpfCnpj, couponPayment.PaymentTypeID, couponPayment.PaymentExternalCode, true, false);
                }
            }
            else
            {
                var saleSend = PrepareSaleSend<BeblueSaleSend>(coupon, invoiceJson);

                result = this.SalePost(saleSend);

                // Replaces any earlier PartnerDataResponseJson with a BebluePayment holding only
                // the new sale id.
                coupon.PartnerDataResponseJson = JsonHelper.Serialize(new BebluePayment { SaleId = result.SaleId });

                // Payment type and external code are null because no partner payment exists on
                // this coupon.
                CreatePartnerTransaction(coupon.OfflineID, result.SaleId, coupon.CouponID, coupon.PartnerClientCpfCnpj, null, null, true, false);
            }

            return result;
        }

        public override SaleFidelity FinalizePreSale(Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null)
        {
            throw new NotImplementedException();
        }

        public override SaleFidelity FinalizeApplyPreSale(Coupon coupon, string invoiceJson, string transactionCode, string id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds one BeblueSaleInfo and wraps it for either route. T must be BeblueFinishSaleSend
        /// when the coupon has a partner payment and BeblueSaleSend otherwise; a mismatched T fails
        /// in Convert.ChangeType.
        /// </summary>
        public T PrepareSaleSend<T>(Coupon coupon, string invoiceJson)
        {
            bool isPaymentBeblue = coupon.Payments.Where(x => x.PaymentType.EcfAlias == "FENNOVIO-BEBLUE").ToList().Count > 0;
            var invoice = JsonHelper.Deserialize<Invoice>(invoiceJson);
            var bebluePayment = new BebluePayment();

            if (isPaymentBeblue)
            {
                // When a partner payment exists, PartnerDataResponseJson must hold a BebluePayment
                // with the open sale's id and its payments.
                bebluePayment = JsonHelper.Deserialize<BebluePayment>(coupon.PartnerDataResponseJson);
            }

            var finishSaleSend = new BeblueFinishSaleSend();
            var saleSend = new BeblueSaleSend();
            var beblueSale = new BeblueSaleInfo();


            // Invoice model 4 is sent as "CF"; every other model as "NFC".
            beblueSale.documentType = invoice.InvoiceModel == 4 ? "CF" : "NFC";
            beblueSale.documentKey = invoice.Danfe;
            beblueSale.documentNumber = invoice.InvoiceNumber.ToString();
            beblueSale.documentSeries = invoice.InvoiceSerie;
            beblueSale.saleReference = coupon.OfflineID;

            var i = 0;
            beblueSale.payments = new List<BeblueSalePayment>();
            // Only payments with IsCredit == 1 are sent, numbered from 1 in order. Example: three
            // payments where the second has IsCredit 0 are sent as numbers 1 and 2.
            foreach (var item in coupon.Payments.Where(x => x.IsCredit == 1).ToList())
            {
                var payment = new BeblueSalePayment();

                payment.number = i + 1;
                // The name is uppercased first, so "Cartão de crédito" maps to "credit".
                payment.type = GetBebluePaymentName(item.PaymentType.Name.ToUpper());
                payment.brand = "none";
                payment.amount = item.PaymentValue;
                payment.paymentReference = item.PaymentTypeID.ToString();
                payment.metadata = null;
                payment.status = "FINALIZED";

                if (isPaymentBeblue)
                {
                    // Only partner-paid sales carry paymentId, linking each payment to the
                    // authorization made in TokenValidation.
                    payment.paymentId = item.PaymentExternalCode;
                }

                beblueSale.payments.Add(payment);
                i++;
            }

            beblueSale.products = new List<BeblueSaleProduct>();
            foreach (var item in coupon.Items)
            {
                var product = new BeblueSaleProduct();

                product.productReference = item.ItemID;
                product.status = "included";
                product.barcode = item.Item.BarCode;
                product.description = item.Item.Name;
                // The cast truncates: Amount 1.5 is sent as quantity 1, while price and netPrice
                // keep their full values.
                product.quantity = (int)item.Amount;
                product.price = item.Value;
                product.discount = item.Discount;
                product.addition = 0;
                product.netPrice = item.Total;


                beblueSale.products.Add(product);
            }

            // A tip is sent as an extra product line (reference 1, barcode "000", quantity 1).
            // Example: TotalTip 5.00 adds a line with price and netPrice 5.00.
            if (coupon.TotalTip > 0)
            {
                var product = new BeblueSaleProduct();

                product.productReference = 1;
                product.status = "included";
                product.barcode = "000";
                product.description = "Taxa de serviço";
                product.quantity = 1;
                product.price = coupon.TotalTip;
                product.discount = 0;
                product.addition = 0;
                product.netPrice = coupon.TotalTip;


                beblueSale.products.Add(product);
            }

            // Uses the invoice's entry/exit date when set, else the coupon's issue date.
            beblueSale.date = invoice.InputOutputDate.HasValue ? invoice.InputOutputDate.Value : coupon.IssueDate;
            beblueSale.netAmount = coupon.Total;

            // Without a partner payment, bebluePayment is a fresh object, so Payments is null and
            // fidelityPayment ends up null.
            Payment fidelityPayment = bebluePayment.Payments?.FirstOrDefault();

            CouponPayment fidelityCouponPayment = new CouponPayment();

            if (!string.IsNullOrEmpty(fidelityPayment?.SalePaymentID))
            {
                // If no coupon payment carries that code, FirstOrDefault yields null, which the
                // taxId choice below allows for.
                fidelityCouponPayment = coupon.Payments.Where(x => x.PaymentExternalCode == fidelityPayment.SalePaymentID)?.FirstOrDefault();
            }

            // Priority: the matched payment's TransactionCpfCnpj, then PartnerClientCpfCnpj, then
            // Client.Cpf, then a fixed eleven-digit default; coupon.Client must be non-null when
            // the first two are empty. The result is then reduced to digits.
            beblueSale.taxId = fidelityCouponPayment != null && !string.IsNullOrEmpty(fidelityCouponPayment.TransactionCpfCnpj) ? fidelityCouponPayment.TransactionCpfCnpj : coupon.PartnerClientCpfCnpj != null && !string.IsNullOrEmpty(coupon.PartnerClientCpfCnpj) ? coupon.PartnerClientCpfCnpj : coupon.Client.Cpf != null && !string.IsNullOrEmpty(coupon.Client.Cpf) ? coupon.Client.Cpf : "11111111111";
            beblueSale.taxId = RalsaZo.Utils.Application.OnlyNumbers(beblueSale.taxId);
            // sellerTaxId stays unset when there is no seller or the seller has no CPF.
            if (coupon.Seller?.Cpf != null)
            {
                beblueSale.sellerTaxId = RalsaZo.Utils.Application.OnlyNumbers(coupon.Seller.Cpf);
            }

            // The finish payload carries only the sale id and info; store key and terminal are
            // sent only when posting a new sale.
            if (isPaymentBeblue)
            {
                finishSaleSend.SaleId = bebluePayment.SaleId;
                finishSaleSend.FinishSale = beblueSale;

                return (T)Convert.ChangeType(finishSaleSend, typeof(T));
            }

            saleSend.storeKey = this.beblueCompany.StoreKey;
            saleSend.terminalId = coupon.PdvID.ToString();
            saleSend.saleReference = coupon.OfflineID;
            saleSend.metadata = null;
            // Posted as already completed, so no later PUT is needed for sales without a partner
            // payment.
            saleSend.completed = true;
            saleSend.info = beblueSale;

            return (T)Convert.ChangeType(saleSend, typeof(T));
        }

        /// <summary>
        /// Matching needs the exact uppercase names, accents included; any other name maps to
        /// "others".
        /// </summary>
        private string GetBebluePaymentName(string paymentTypeName)
        {
            string result;

            switch (paymentTypeName)
            {
                case "DINHEIRO":
                    result = "money";
                    break;
                case "CARTÃO DE CRÉDITO":
                    result = "credit";
                    break;
                case "CARTÃO DE DÉBITO":
                    result = "debit";
                    break;
                case "BEBLUE":
                    result = "cashback";
                    break;
                default:
                    result = "others";
                    break;
            }

            return result;
        }

        public override decimal MerchantPoints()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always reports that points exist, with zero merchant points and no lookup.
        /// </summary>
        public override bool CheckExistsPointsToCoupon(Coupon coupon, out decimal merchantPoints)
        {
            merchantPoints = 0;

            return true;
        }

        /// <summary>
        /// Intentionally does nothing for this partner.
        /// </summary>
        public override void FidelityProgramSave(long couponID, SaleFidelity sale, decimal totalPoints)
        {
            return;
        }

        public override void FidelityProgramSaveCouponPoints(Coupon coupon, decimal distributedPoints)
        {
            throw new NotImplementedException();
        }

        public override ReceivedPointsList ReceivedPointsList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns silently when the body is not a partner error or has no message; otherwise
        /// throws. The throw sits outside the try so the catch cannot swallow it. A message
        /// containing "status 422" is replaced by a fixed text about an unregistered or invalid
        /// CPF.
        /// </summary>
        protected override void NonError(string content)
        {
            string message = "";
            try
            {
                var response = JsonHelper.Deserialize<BeblueError>(content);
                if (response?.message == null)
                {
                    return;
                }

                if (response.message.Contains("status 422"))
                {
                    message = "CPF sem cadastro/CPF Inválido.";
                }
                else
                {
                    message = response.message;
                }

            }
            catch
            {
                return;
            }

            throw new Exception(message);
        }

        /// <summary>
        /// Only PaymentTypeID and Enabled are set; CompanySave adds the StoreKey. The cast through
        /// object throws unless T accepts a BeblueCompanyConfiguration.
        /// </summary>
        public override T CreateCompanyConfiguration<T>(PaymentType paymentType, string enabled)
        {
            return (T)(object)new BeblueCompanyConfiguration
            {
                PaymentTypeID = paymentType.PaymentTypeID,
                Enabled = enabled
            };
        }
    }
}
