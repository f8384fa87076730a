/*
 * Adapts the Marka fidelity program to the shared fidelity-program base. It maps point-of-sale
 * coupons, clients, discount checks and reversals into Marka request models, sends them through a
 * MarkaApiClient, and maps the replies back to the common Client and SaleFidelity models. Success
 * is judged from the reply's coderro field, and ConvertClient and ConvertSaleFidelity treat "13"
 * as failure. Partner setup runs through CompanySave, which ensures a payment type with alias
 * FENNOVIO-MARKA exists and stores login data as JSON partner configuration that CompanyGet later
 * reads back. Members of the newer base interface that this class does not offer throw
 * NotSupportedException.
 */
using FluentResults;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.FidelityProgram;
using RalsaZo.Business.Partners.Marka;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Partners.Marka;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class MarkaBusiness : FidelityProgramIntegrationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Carries the Marka calls of this class, except BalanceQuery, which builds its own
        /// RestClient.
        /// </summary>
        private readonly MarkaApiClient apiClient;
        /// <summary>
        /// Used only as the base address of the RestClient created in BalanceQuery.
        /// </summary>
        private readonly string baseUrl;
        private readonly string authServiceToken;

        /// <summary>
        /// Passes PartnersEnum.Marka to the base and reads both configuration values once, so later
        /// changes to those settings are not seen by an existing instance.
        /// </summary>
        public MarkaBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.Marka)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this.apiClient = new MarkaApiClient(this.logger);
            baseUrl = Library.Configuration.GetString("ApiRegisterUrl");
            authServiceToken = Library.Configuration.GetString("ServiceAuthToken");
        }

        /// <summary>
        /// A null request still sends a MarkaClient, but with no Client or FidelityAccount set.
        /// Otherwise only CPF and FidelityAccount are copied across, and the reply is mapped by
        /// ConvertClient.
        /// </summary>
        public override Client ClientGet(ClientRequest request)
        {

            var markaClient = new MarkaClient();

            if (request != null)
            {
                markaClient.Client = new FidelityClient();
                markaClient.Client.CPF = request.CPF;
                markaClient.FidelityAccount = request.FidelityAccount;
            }

            var markaClientResponse = apiClient.GetClient(markaClient);

            return ConvertClient(markaClientResponse);
        }

        /// <summary>
        /// A null reply yields an empty Client with default values. Otherwise acao_A_cadastro and
        /// acao_H_saldo must both be present, because their fields are read without null checks.
        /// </summary>
        public Client ConvertClient(BuscaConsumidorResponse markaClientResponse)
        {
            var client = new Client();

            if (markaClientResponse != null)
            {
                client.CPF = markaClientResponse.acao_A_cadastro.cpf;
                client.Name = markaClientResponse.acao_A_cadastro.nome;
                client.Phone = markaClientResponse.acao_A_cadastro.telcelular;
                client.Message = markaClientResponse.msgerro;
                // Only coderro "13" marks failure; every other value, null included, counts as
                // success.
                client.Success = (markaClientResponse.coderro == "13") ? false : true;
                // The available balance is carried as a string, formatted by ToString under the
                // current culture.
                client.BalanceAvailable = markaClientResponse.acao_H_saldo.saldodisponivel.ToString();
            }
            return client;
        }


        public BuscaConsumidorResponse UpdateClient(UpdateClientMarka clientRequest)
        {
            // The caller's UpdateClient section must be non-null, because its sexo is overwritten
            // with the fixed value "3" before sending, whatever the caller set.
            clientRequest.UpdateClient.sexo = "3";

            var markaClientResponse = apiClient.UpdateClient(clientRequest);

            return markaClientResponse;
        }

        public ValidDiscountResponse ValidDiscount(ValidDiscount validDiscount)
        {
            var DiscountValid = apiClient.ValidDiscount(validDiscount);
            // Success is decided here rather than by the API client: only coderro values 49 and
            // 52, compared as strings, count as a valid discount. The reply must be non-null, and
            // the same object is returned with the flag set.
            DiscountValid.success = (DiscountValid.coderro.ToString() == "49" || DiscountValid.coderro.ToString() == "52") ? true : false;
            return DiscountValid;
        }

        /// <summary>
        /// The sale is sent only when there is a coupon whose client has a fidelity account.
        /// Otherwise no request is made, and a freshly created BuscaConsumidorResponse is passed to
        /// ConvertSaleFidelity instead.
        /// </summary>
        public override SaleFidelity FinalizeSale(Coupon coupon, string invoiceJson, bool usingPoints = false, string transactionCode = null)
        {
            BuscaConsumidorResponse listSaleMarka = new BuscaConsumidorResponse();
            decimal DiscountItem = 0;
            if (coupon != null && coupon.Client.FidelityAccount != null)
            {
                var saleRequest = new InsertSaleMarka();
                saleRequest.SaleMarka = new venda();
                saleRequest.SaleMarka.itens = new List<itens>();
                saleRequest.SaleMarka.id_vendapdv = coupon.COO.ToString();
                saleRequest.SaleMarka.datahora = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // An empty CPF is sent as "0"; a null CPF is passed through unchanged.
                saleRequest.SaleMarka.cartao = coupon.Client.CPF == "" ? "0" : coupon.Client.CPF;
                saleRequest.SaleMarka.valortotalbruto = coupon.Subtotal.ToString();
                saleRequest.SaleMarka.valortotalliquido = coupon.Total.ToString();
                saleRequest.SaleMarka.valor_resgate = coupon.TotalRescue.ToString();
                saleRequest.SaleMarka.cupomfiscal = coupon.COO.ToString();
                saleRequest.SaleMarka.formapagamento = GetPaymentDescription(coupon);
                saleRequest.SaleMarka.codatendente = coupon.OperatorID.ToString();
                saleRequest.SaleMarka.codvendedor = coupon.OperatorID.ToString();
                coupon.Items.ToList().ForEach(couponMarka =>
                {
                    var itemsMarka = new itens();
                    itemsMarka.vendaitem = new vendaitem();
                    // Canceled items are left out of both the item list and the DiscountItem sum,
                    // so their discount is not subtracted from the sale-level discount computed
                    // after the loop.
                    if (!couponMarka.in_canceled)
                    {
                        itemsMarka.vendaitem.id_item = couponMarka.Item.ItemID.ToString();
                        itemsMarka.vendaitem.produto = couponMarka.Item.Name;
                        itemsMarka.vendaitem.codigoproduto = couponMarka.Item.BarCode;
                        itemsMarka.vendaitem.quantidade = couponMarka.Amount.ToString();
                        itemsMarka.vendaitem.valorbruto = couponMarka.Value.ToString();
                        // The discount is sent per unit. For example, Value 10, Amount 2 and
                        // Discount 4 give descontovalor 4 / 2 = 2 and valorliquido 10 − 2 = 8.
                        itemsMarka.vendaitem.descontovalor = (couponMarka.Discount / couponMarka.Amount).ToString();
                        // Parses back the strings just written; ToString and decimal.Parse both
                        // use the current culture, so the round trip keeps the values.
                        itemsMarka.vendaitem.valorliquido = (decimal.Parse(itemsMarka.vendaitem.valorbruto) - decimal.Parse(itemsMarka.vendaitem.descontovalor)).ToString();
                        saleRequest.SaleMarka.itens.Add(itemsMarka);
                        DiscountItem += couponMarka.Discount;
                    }
                });

                // The sale-level field gets only the discount not already spread across items. For
                // example, a coupon Discount of 10 with item discounts summing to 4 sends 6.
                saleRequest.SaleMarka.descontototalvalor = (coupon.Discount - DiscountItem).ToString();
                saleRequest.FidelityAccount = coupon.Client.FidelityAccount;
                listSaleMarka = apiClient.FinalizeSale(saleRequest);
            }

            return ConvertSaleFidelity(listSaleMarka);
        }

        /// <summary>
        /// With exactly one payment, its description is returned even if that payment has the Marka
        /// alias. With any other count, the first payment whose EcfAlias is not FENNOVIO-MARKA is
        /// used, and null comes back when none qualifies or the list is empty.
        /// </summary>
        private string GetPaymentDescription(Coupon coupon)
        {
            var paymentList = coupon.Payments;
            if (paymentList.Count != 1)
            {
                return paymentList.FirstOrDefault(x => x.PaymentType.EcfAlias != "FENNOVIO-MARKA")?.Description;
            }
            else
            {
                var paymentForMarka = paymentList.FirstOrDefault();
                return paymentForMarka?.Description;
            }
        }

        /// <summary>
        /// Reads only coderro and applies the same rule as ConvertClient: "13" is failure and
        /// anything else is success. A null reply leaves SaleFidelity at its defaults.
        /// </summary>
        public SaleFidelity ConvertSaleFidelity(BuscaConsumidorResponse request)
        {
            var saleFidelity = new SaleFidelity();
            if (request != null)
            {
                saleFidelity.Success = (request.coderro == "13") ? false : true;
            }

            return saleFidelity;
        }

        public BuscaConsumidorResponse SaleCancelMarka(SaleCancel request)
        {
            // The API client's reply is returned as is, with no success flag derived from coderro.
            return apiClient.SaleCancel(request);
        }

        public BalanceQueryResponse BalanceQuery(BalanceQueryRequest request)
        {
            // The request is wrapped in an anonymous object with a single request property before
            // serialization.
            var content = JsonHelper.Serialize(new { request }, true, false, false);

            var client = new RestClient(new Uri(baseUrl));
            client.AddDefaultHeader("Content-Type", "application/json");
            var requestUrl = new RestRequest("https://adm.bunker.mk/wsjson/ConsultaSaldo.do", Method.Post);
            requestUrl.AddParameter("text/json", content, ParameterType.RequestBody);
            var response = client.Execute(requestUrl);
            // A non-success response logs the body and throws an Exception whose message is the
            // raw response content, so no BalanceQueryResponse is returned in that case.
            if (!response.IsSuccessful)
            {
                this.logger.WriteError(null, "BalanceQuery", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                throw new Exception(response.Content);
            }

            var summary = JsonHelper.Deserialize<BalanceQueryResponse>(response.Content);

            // On success the raw body is logged as well, after it has been deserialized.
            this.logger.WriteMessage("BalanceQuery", response.Content, MethodBase.GetCurrentMethod());
            return summary;
        }

        /// <summary>
        /// Fills Estorno from couponID and cpf, then adds one EstornoItem per returned item,
        /// carrying the item id, the barcode and the returned quantity.
        /// </summary>
        public BuscaConsumidorResponse PartialSaleReversal(PartialSaleReversalRequest request)
        {
            if (request != null)
            {
                request.Estorno = new Estorno();
                request.Estorno.id_vendapdv = request.couponID;
                request.Estorno.cartao = request.cpf;
                request.PosCouponReturnItem.ToList().ForEach(itemsMarka =>
                {
                    var estornoItem = new Estorno();
                    estornoItem.EstornoItem = new EstornoItem();
                    estornoItem.EstornoItem.id_item = itemsMarka.CouponItem.ItemID.ToString();
                    estornoItem.EstornoItem.codigoproduto = itemsMarka.CouponItem.Item.BarCode;
                    estornoItem.EstornoItem.quantidade = itemsMarka.ReturnAmount.ToString();
                    // The container EstornoItem and its itens list are created on the first
                    // returned item, so with no returned items Estorno.EstornoItem stays null.
                    if (request.Estorno.EstornoItem == null)
                    {
                        request.Estorno.EstornoItem = new EstornoItem();
                        request.Estorno.EstornoItem.itens = new List<EstornoItem>();
                    }
                    request.Estorno.EstornoItem.itens.Add(estornoItem.EstornoItem);
                });
            }
            // A null request skips all mapping and is forwarded unchanged to the API client.
            return apiClient.PartialSaleReversal(request);
        }

        /// <summary>
        /// Returns an empty Company when the Marka configuration is missing, has an empty
        /// ConfigJson or lacks dadosLogin. Otherwise only login, idcliente and idloja are copied,
        /// and the stored senha is not returned.
        /// </summary>
        public override Company CompanyGet()
        {
            var partnersBusiness = new PartnersBusiness(installAttributes, logger);
            var configuration = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Marka);
            if (configuration == null || string.IsNullOrEmpty(configuration.PartnerConfig.ConfigJson))
                return new Company();

            var fidelityAccount = JsonHelper.Deserialize<FidelityAccount>(configuration.PartnerConfig.ConfigJson);

            if (fidelityAccount == null || fidelityAccount.dadosLogin == null)
                return new Company();

            return new Company()
            {
                Login = fidelityAccount.dadosLogin.login,
                IdClient = fidelityAccount.dadosLogin.idcliente,
                IdStore = fidelityAccount.dadosLogin.idloja
            };
        }

        /// <summary>
        /// IdStore and IdClient must have values, because the casts to int throw
        /// InvalidOperationException on null.
        /// </summary>
        public override CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null)
        {
            var paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);
            var paymentTypeList = paymentTypeBusiness.List();
            // The alias is built as FENNOVIO- plus the upper-cased enum name, giving
            // FENNOVIO-MARKA, the same alias that GetPaymentDescription skips when there are
            // several payments.
            var paymentType = paymentTypeList.Find(x => x.EcfAlias == "FENNOVIO-" + PartnersEnum.Marka.ToString().ToUpper());
            if (paymentType == null)
                paymentType = SavePaymentType(PartnersEnum.Marka);
            // Active is captured as text for the stored Enabled flag and also becomes the returned
            // Success value, so a saved but inactive payment type reports Success false.
            var enabled = paymentType.Active.ToString();
            paymentTypeBusiness.Save(paymentType);
            var validation = new FidelityAccount()
            {
                dadosLogin = new DadosLogin()
                {
                    login = Login,
                    senha = Password,
                    idloja = (int)IdStore,
                    idcliente = (int)IdClient
                },
                Enabled = enabled
            };
            var configJson = JsonHelper.Serialize(validation);
            var business = new PartnersBusiness(installAttributes, logger);
            // The serialized FidelityAccount, including the password, becomes the Marka partner
            // configuration that CompanyGet deserializes.
            business.CompanyPartnerConfigSave(PartnersEnum.Marka, configJson, null, true);

            return new CompanySuccess()
            {
                Success = paymentType.Active
            };
        }

        // Base members of the newer fidelity interface that this program does not offer.
        public override bool CheckExistsPointsToCoupon(RalsaZo.Models.Pos.Coupon coupon, out decimal merchantPoints)
        {
            throw new NotSupportedException();
        }

        public override ReceivedPointsList ReceivedPointsList()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SendSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizeApplyPreSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, string id)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity FinalizePreSale(RalsaZo.Models.Pos.Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleCancel(string id, RalsaZo.Models.Pos.Coupon coupon = null)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity PaymentCancel(string saleId, string paymentId)
        {
            throw new NotSupportedException();
        }

        public override decimal MerchantPoints()
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SalePost<T>(T request)
        {
            throw new NotSupportedException();
        }

        public override void FidelityProgramSaveCouponPoints(RalsaZo.Models.Pos.Coupon coupon, decimal distributedPoints)
        {
            throw new NotSupportedException();
        }

        public override SaleFidelity SaleGet()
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

        public override void FidelityProgramSave(long couponID, SaleFidelity sale, decimal merchantPoints)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This class makes its HTTP calls through apiClient or, in BalanceQuery, through a
        /// RestClient built inline, so neither request hook here is implemented.
        /// </summary>
        protected override RestClient GetApiClient(string userIdentifier = null)
        {
            throw new NotSupportedException();
        }

        protected override RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null)
        {
            throw new NotSupportedException();
        }

        public override RalsaZo.Models.Partners.FidelityProgram.Client ClientSave(ClientRequest request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CompanySave builds its FidelityAccount configuration directly rather than through this
        /// method.
        /// </summary>
        public override T CreateCompanyConfiguration<T>(RalsaZo.Models.Financial.PaymentType paymentType, string enabled)
        {
            throw new NotSupportedException();
        }
    }
}
