/*
 * Connects the point-of-sale to a loyalty partner's REST API through RestSharp: it registers the
 * store, records customer opt-in, posts and cancels purchases, and keeps local point counters.
 * Each method that calls the API first calls Auth, which reuses or refreshes a client-credentials
 * token kept in the partner's stored credential JSON. RestRequestGenerate then attaches that token
 * as a Bearer header to each request. The partner's stored config JSON is shared state that
 * CompanyGet, CompanySave, SaveSendAcceptEmail and FinalizeSale read or rewrite. FinalizeSale
 * drives the sale path: it checks the merchant's point balance, sends the sale through SendSale
 * and SalePost, updates the counters, and may call CompanySave.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Utils;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Configuration;
using RestSharp;
using System;
using System.Net;
using System.Text;
using RalsaZo.Models.Partners.Dotz;
using System.Linq;
using System.Collections.Generic;
using RalsaZo.Business.Configuration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners.FidelityProgram
{
    /// <summary>
    /// Fidelity program subclass bound to the partner enum value passed to the base constructor;
    /// installAttributes, logger, the stored configs and GetResponseAPI used below are not declared
    /// here and come from that base.
    /// </summary>
    public class DotzBusiness : FidelityProgramIntegrationBusiness
    {
        /// <summary>
        /// Contract ID read from configuration when the instance is built; it goes into the
        /// pre-registration body, CompanyConverter results and SaveSendAcceptEmail.
        /// </summary>
        private readonly string DotzContractID = Library.Configuration.GetString("Dotz:ContractID", null, true);
        /// <summary>
        /// Company record with ID 1, loaded in the constructor; PreRegistrationJsonPost takes the
        /// CNPJ, names, email and phone from it.
        /// </summary>
        private readonly CompanyConfiguration companyConfiguration;
        /// <summary>
        /// First address in the list, or null when the list is empty; PreRegistrationJsonPost reads
        /// the zip code, number and complement from it.
        /// </summary>
        private readonly CompanyAddress companyAddress;

        public DotzBusiness(InstallAttributes installAttributes, ILogger logger) : base(installAttributes, logger, PartnersEnum.Dotz)
        {
            // Both lookups run in the constructor, so each instance makes them once, whether or
            // not a pre-registration is ever sent.
            companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            companyAddress = new CompanyAddressBusiness(installAttributes, logger).List().FirstOrDefault();
        }

        /// <summary>
        /// Returns the registration status shown to the user, and prefers the stored config over an
        /// API call.
        /// </summary>
        public override Company CompanyGet()
        {
            Company company = new Company
            {
                SendAcceptForm = true
            };

            // When a stored config with non-empty JSON exists, only its ShowPartnerActive and
            // Enabled are copied and no request is made.
            var partnerConfig = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.Dotz);

            if (partnerConfig != null && !string.IsNullOrEmpty(partnerConfig.ConfigJson))
            {
                Company innerCompany = JsonHelper.Deserialize<Company>(partnerConfig.ConfigJson);

                company.ShowPartnerActive = innerCompany.ShowPartnerActive;
                company.Enabled = innerCompany.Enabled;

                return company;
            }
            // Any failure, including an exception thrown by Auth, falls back to the default
            // company with SendAcceptForm true and all other fields left at their defaults.
            try
            {
                Auth();

                // Looks up pre-registrations with the client ID as the acronym; only the first
                // page of 20 is requested, and the code checks only whether it has items.
                var request = $"/stores/api/default/v1/pre-registration?Acronym={installAttributes.ClientId}&_page=1&_pageSize=20";

                var response = GetResponseAPI<DotzPreRegistrationGetResponsePaginationResponseResultData, object>(request, Method.Get, null);

                if (response.data.Items.Count > 0)
                {
                    // CompanyConverter takes only the success flag from the response and fills the
                    // contract ID and flags locally.
                    company = CompanyConverter(response);
                    company.ShowPartnerActive = true;
                }

            }
            catch
            {
                return company;
            }

            return company;
        }

        /// <summary>
        /// Creates or updates the store's pre-registration with the partner, then writes the result
        /// back as the stored config JSON and reports success once no exception has been thrown.
        /// </summary>
        public override CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null)
        {
            Auth();

            // The same stored JSON is read twice, once as Company and once in the pre-registration
            // request shape. POST is chosen only when ShowPartnerActive is true and no legal
            // document is stored; otherwise the stored record is sent back by PUT.
            if (JsonHelper.Deserialize<Company>(fidelityCompanyConfig.ConfigJson).ShowPartnerActive == true && string.IsNullOrEmpty(JsonHelper.Deserialize<DotzPreRegistrationRequest>(fidelityCompanyConfig.ConfigJson).legalDocument))
            {
                // Builds the POST body from the company configuration and address loaded in the
                // constructor.
                var dotzPostPreRegistration = PreRegistrationJsonPost(DotzContractID);
                var request = "/stores/api/default/v1/pre-registration";

                var pre = GetResponseAPI<DotzDefaultPreRegistrationControllerErrorsErrorData, DotzPreRegistrationGetResponse>(request, Method.Post, dotzPostPreRegistration);

                // The stored copy repeats the posted values field by field, with Enabled and
                // ShowPartnerActive set to true.
                DotzPreRegistrationGetResponse dotzPartnerConfig = new DotzPreRegistrationGetResponse
                {
                    PartnerId = dotzPostPreRegistration.PartnerId,
                    Acronym = dotzPostPreRegistration.Acronym,
                    ContractId = dotzPostPreRegistration.ContractId,
                    LegalDocument = dotzPostPreRegistration.LegalDocument,
                    Name = dotzPostPreRegistration.Name,
                    TradeName = dotzPostPreRegistration.TradeName,
                    Enabled = true
                };
                dotzPartnerConfig.Address = new DotzAddressResponse
                {
                    zipCode = dotzPostPreRegistration.Address.zipCode,
                    street = dotzPostPreRegistration.Address.street,
                    number = dotzPostPreRegistration.Address.number,
                    complement = dotzPostPreRegistration.Address.complement,
                    neighborhood = dotzPostPreRegistration.Address.neighborhood,
                    city = dotzPostPreRegistration.Address.city,
                    state = dotzPostPreRegistration.Address.state
                };
                dotzPartnerConfig.Contact = new DotzContactRequestAndResponse
                {
                    name = dotzPostPreRegistration.Contact.name,
                    email = dotzPostPreRegistration.Contact.email,
                    areaCode = dotzPostPreRegistration.Contact.areaCode,
                    phoneNumber = dotzPostPreRegistration.Contact.phoneNumber
                };

                dotzPartnerConfig.ShowPartnerActive = true;

                var configJson = JsonHelper.Serialize(dotzPartnerConfig);

                // Enabled was set to true just above, so the cast always has a value and the
                // record is saved as active.
                bool enable = (bool)dotzPartnerConfig.Enabled;



                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Dotz, configJson, null, enable);
            }
            else
            {
                // PUT sends the stored record with its enabled flag inverted, and addresses it by
                // the client ID as the acronym.
                var dotzPutPreRegistration = preRegistrationJsonPut(fidelityCompanyConfig.ConfigJson);

                var request = "/stores/api/default/v1/pre-registration" + "?acronym=" + installAttributes.ClientId;

                var pre = GetResponseAPI<DotzDefaultPreRegistrationControllerErrorsErrorData, DotzPreRegistrationRequest>(request, Method.Put, dotzPutPreRegistration);

                // The stored copy takes only the contract, document, names, zip code, number,
                // complement and contact from the PUT body, and sets enabled to true whatever
                // value was sent.
                DotzPreRegistrationRequest dotzPartnerConfig = new DotzPreRegistrationRequest
                {
                    contractId = dotzPutPreRegistration.contractId,
                    legalDocument = dotzPutPreRegistration.legalDocument,
                    name = dotzPutPreRegistration.name,
                    tradeName = dotzPutPreRegistration.tradeName,
                    enabled = true
                };
                dotzPartnerConfig.address = new DotzAddressRequest
                {
                    zipCode = dotzPutPreRegistration.address.zipCode,
                    number = dotzPutPreRegistration.address.number,
                    complement = dotzPutPreRegistration.address.complement
                };
                dotzPartnerConfig.contact = new DotzContactRequestAndResponse
                {
                    name = dotzPutPreRegistration.contact.name,
                    email = dotzPutPreRegistration.contact.email,
                    areaCode = dotzPutPreRegistration.contact.areaCode,
                    phoneNumber = dotzPutPreRegistration.contact.phoneNumber
                };
                dotzPartnerConfig.ShowPartnerActive = true;

                var configJson = JsonHelper.Serialize(dotzPartnerConfig);

                // This is true here because enabled was set on the object just above.
                bool enable = dotzPartnerConfig.enabled;

                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Dotz, configJson, null, enable);
            }

            return new CompanySuccess
            {
                Success = true
            };
        }

        // Ativo (contrato) - Serve para o cliente aceitar os termos de uso.
        public override Client ClientGet(ClientRequest request)
        {
            // Auth must run first so that GetBearerAuthorizationToken finds a token. Passing the
            // CPF as the user identifier makes RestRequestGenerate add it, Base64-encoded,
            // together with the contract term code.
            Auth();

            var response = GetResponseAPI<GetOptIn, object>("/agreements/api/default/v1/optin/getoptinstatusfromquery", Method.Get, null, request.CPF);

            // Accept is the opt-in flag from the response data, and Success is the API's own
            // result flag.
            return new Client
            {
                Accept = response.data.optInAccept,
                Success = response.success
            };
        }

        public override Client ClientSave(ClientRequest request)
        {
            // ClientSaveJsonPost maps device type 5 to App and platform 6 to Api, and the model is
            // sent as "1".
            var postCadastro = ClientSaveJsonPost(request.CPF, fidelityProgramConfig.ContractTermCode, 5, 6, "1");
            var client = new Client();

            Auth();

            // Exceptions from the opt-in POST are swallowed so that the PUT below still runs; only
            // an explicit Success of false returns early.
            try
            {
                var cadastro = GetResponseAPI<PostOptInResponse, PostOptInRequest>("/agreements/api/default/v1/optin/postoptinrequest", Method.Post, postCadastro);

                client.Accept = cadastro.data.succsess;
                client.Success = cadastro.success;

                if (client.Success == false)
                {
                    return client;
                }
            }
            catch { }

            // The PUT carries the CPF Base64-encoded and the phone in the URL path, and its result
            // replaces the POST's. Example: CPF "12345678901" becomes "MTIzNDU2Nzg5MDE=".
            var put = GetResponseAPI<PutOptInResponse, object>("/agreements/api/default/v2/optin/putoptinrequest/useridentifier/" + Convert.ToBase64String(Encoding.ASCII.GetBytes(request.CPF)) + "/telephone/" + request.Phone, Method.Put, null);

            client.Accept = put.data.succsess;
            client.Success = put.success;

            return client;
        }

        /// <summary>
        /// Lists the store's purchases and tags them with the partner name, legal document and
        /// contract ID from the stored config.
        /// </summary>
        public override SaleFidelity SaleGet()
        {
            Auth();

            var response = GetResponseAPI<PurchasesGetResponsePaginationResponse, object>($"/pos/api/default/purchases/{installAttributes.ClientId}", Method.Get, null);
            // The stored config is read in the pre-registration response shape, which is the shape
            // CompanySave's POST path writes.
            var companyPartnerConfigs = JsonHelper.Deserialize<DotzPreRegistrationGetResponse>(partnersDataAccess.CompanyPartnerConfigGet(PartnersEnum.Dotz).ConfigJson);

            var purchaseGetResponse = createPurchaseGetResponse(response, companyPartnerConfigs);

            var saleItems = new List<SaleItems>();
            // Each purchase keeps only its date, points and value, and the pagination fields are
            // not copied into the result.
            foreach (var responseItens in purchaseGetResponse.Purchases.items)
            {
                var saleItem = new SaleItems
                {
                    SaleDate = responseItens.purchaseDate,
                    TotalPoints = responseItens.totalPoints,
                    SaleValue = responseItens.purchaseValue
                };

                saleItems.Add(saleItem);
            }

            return new SaleFidelity
            {
                Items = saleItems,
                PartnerName = purchaseGetResponse.PartnerName,
                PartnerLegalDocument = purchaseGetResponse.PartnerLegalDocument,
                PartnerContractId = purchaseGetResponse.PartnerContractId,
            };
        }
        /// <summary>
        /// Posts the purchase as a hold. Success depends only on a non-empty transaction ID, and
        /// the one item carries the points the API returned.
        /// </summary>
        public override SaleFidelity SalePost<T>(T request)
        {
            Auth();

            var postResponse = GetResponseAPI<PurchasesPostResponse, T>("/pos/api/default/purchases/posthold", Method.Post, request);
            var itens = new List<SaleItems>();
            itens.Add(new SaleItems
            {
                TotalPoints = postResponse.totalPoints
            });

            var response = new SaleFidelity
            {
                Items = itens,
                TransactionHoldId = postResponse.transactionId,
                Success = !string.IsNullOrEmpty(postResponse.transactionId)
            };

            return response;
        }


        public override SaleFidelity SaleCancel(string id, Coupon coupon = null)
        {
            Auth();

            // The id argument is replaced by the same client-and-coupon locator that
            // CreateSalePostRequest sends; for example, client 10 and coupon 345 give "10_345".
            id = $"{installAttributes.ClientId}_{coupon.CouponID}";

            GetResponseAPI<DharmaError, object>("/pos/api/default/purchases/" + id, Method.Delete, null);

            // Fetches the partner transaction that SendSale recorded for this coupon and writes it
            // again with the last flag true, where SendSale passed false.
            var partnerTransaction = new PartnerTransactionBusiness(installAttributes, logger).GetByCouponID(PartnersEnum.Dotz, int.Parse(coupon.CouponID.ToString()));

            CreatePartnerTransaction(partnerTransaction.TransactionID, partnerTransaction.ExternalReference, partnerTransaction.CouponID, partnerTransaction.TransactionCpfCnpj, partnerTransaction.SaleOrderPaymentID, partnerTransaction.PaymentExternalCode, partnerTransaction.IsPayed, true);

            //Retirar os pontos que a venda foi gerada.
            int cashBack = Convert.ToInt32(Math.Truncate(coupon.Total / 2));
            // Reverses half the coupon total, truncated: a total of 57.80 gives 28 points, which
            // are removed from the received counter and added to the balance and used counters.
            FidelityProgramSaveCouponPoints(null, cashBack);
            // Callers receive null here, not a SaleFidelity.
            return null;
        }

        /// <summary>
        /// Client for the token request: Basic credentials and form encoding are default headers on
        /// every request it sends.
        /// </summary>
        protected override RestClient GetApiClient(string userIdentifier = null)
        {
            RestClient restClient = new RestClient(fidelityProgramConfig.ApiUrl);

            restClient.AddDefaultHeader("Authorization", GetBasicAuthorizationToken());
            restClient.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");

            // With a user identifier, the fixed term code and the Base64 identifier become default
            // parameters; Auth calls this without one.
            if (userIdentifier != null)
            {
                restClient.AddDefaultParameter("ContractTermCode", "326");
                restClient.AddDefaultParameter("UserIdentifier", Convert.ToBase64String(Encoding.ASCII.GetBytes(userIdentifier)));
            }

            return restClient;
        }

        /// <summary>
        /// Ensures a live access token is in the stored credential JSON, and requests a new one
        /// with client credentials only when none is stored or the stored expiry has passed.
        /// </summary>
        private void Auth()
        {
            var now = DateTime.Now;

            // expires_in holds the absolute local time string written below, not the lifetime in
            // seconds that the token endpoint returns.
            DotzAuthResponse authResponse = JsonHelper.Deserialize<DotzAuthResponse>(fidelityCompanyConfig.CredentialJson);
            if (fidelityCompanyConfig.CredentialJson != null)
            {
                if (now < DateTime.Parse(authResponse.expires_in))
                {
                    return;
                }
            }

            var url = "/accounts/api/default/connect/token";

            var client = GetApiClient();
            var request = new RestRequest(url, Method.Post);
            // Form parameters for the client-credentials grant; the scope comes from the program
            // config.
            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("scope", fidelityProgramConfig.Scope);

            var logRequest = $"{PartnersEnum.Dotz} -- {url} -- {request.Method.ToString()}";
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var response = client.Execute<DotzAuthResponse>(request);
            // A failed call logs the status and body under a fresh GUID reference and then throws
            // with that reference, so callers of Auth stop before making any API request.
            if (!response.IsSuccessful)
            {
                string randomString = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, logRequest + " -- ErrorRef:" + randomString,
                                                 $"ErrorRef:{randomString}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                                                 System.Reflection.MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new Exception($"{PartnersEnum.Dotz} -- Erro ao autenticar usuário -- ErrorRef:{randomString}");
            }

            logger.WriteEvent(logRequest + " -- OK", $"StatusCode: {response.StatusCode}",
                                                System.Reflection.MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            // Turns the lifetime in seconds into an absolute time: a token received at 10:00:00
            // with "3600" is stored as expiring at 11:00:00, written in the current culture's date
            // format, which DateTime.Parse reads back above.
            response.Data.expires_in = now.AddSeconds(double.Parse(response.Data.expires_in)).ToString();

            fidelityCompanyConfig.CredentialJson = JsonHelper.Serialize(response.Data);
            fidelityCompanyConfig.Active = true;
            // The new credential is saved with the config JSON unchanged, and the partner is
            // marked active.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Dotz, fidelityCompanyConfig.ConfigJson, fidelityCompanyConfig.CredentialJson, fidelityCompanyConfig.Active);
        }

        protected override RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null)
        {
            RestRequest restRequest = new RestRequest(url, method);

            // Builds the Bearer header from the credential JSON that Auth saved.
            var tokenResult = GetBearerAuthorizationToken();
            if (tokenResult != null)
            {
                restRequest.AddHeader("Authorization", tokenResult);
            }

            restRequest.AddHeader("Content-Type", "application/json");

            if (request != null)
            {
                // The body is serialized by JsonHelper with both options set and is passed to
                // AddJsonBody as a ready string.
                var requestString = JsonHelper.Serialize(request, true, true);
                restRequest.AddJsonBody(requestString, "application/json");
            }

            // The two parameters are added only when both the program's contract term code and a
            // user identifier are present, and the identifier is sent Base64-encoded.
            if (fidelityProgramConfig.ContractTermCode != null && userIdentifier != null)
            {
                restRequest.AddParameter("ContractTermCode", fidelityProgramConfig.ContractTermCode);
                restRequest.AddParameter("UserIdentifier", Convert.ToBase64String(Encoding.ASCII.GetBytes(userIdentifier)));
            }

            return restRequest;
        }

        /// <summary>
        /// Base64 of "ClientID:ClientSecret", as HTTP Basic authentication requires.
        /// </summary>
        private string GetBasicAuthorizationToken()
        {
            return "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(fidelityProgramConfig.ClientID + ":" + fidelityProgramConfig.ClientSecret));
        }

        /// <summary>
        /// Relies on Auth having stored a credential, and reads access_token from that JSON each
        /// time a request is built.
        /// </summary>
        private string GetBearerAuthorizationToken()
        {
            return "Bearer " + JsonHelper.Deserialize<DotzAuthResponse>(fidelityCompanyConfig.CredentialJson).access_token;
        }

        public override SaleFidelity SendSale(Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null)
        {
            // PartnerDataResponseJson may hold an earlier cashback response, and its balance field
            // is added to the points sent.
            var purchaseCashbackRequest = JsonHelper.Deserialize<PurchaseCashbackRequest>(coupon.PartnerDataResponseJson);

            // Caso de erro na criação do cliente.
            if (purchaseCashbackRequest == null && !string.IsNullOrEmpty(coupon.Client.Phone))
                CheckAndCreateClient(coupon.Client, coupon.PartnerClientCpfCnpj);

            // A missing response or balance counts as "0".
            string dotzBalance = purchaseCashbackRequest?.dotzBalance ?? "0";
            var purchasePostRequest = CreateSalePostRequest(coupon, dotzBalance);

            var sale = SalePost<PurchasesPostRequest>(purchasePostRequest);

            // Records the transaction under the coupon's offline ID with the hold ID returned by
            // SalePost, including when that ID is empty.
            CreatePartnerTransaction(coupon.OfflineID, sale.TransactionHoldId, coupon.CouponID, coupon.PartnerClientCpfCnpj, null, null, true, false);
            return sale;
        }

        /// <summary>
        /// Opts the customer in only when the partner reports no acceptance; any exception,
        /// including one from ClientSave, is ignored so that the sale goes on.
        /// </summary>
        private void CheckAndCreateClient(Models.Person.Client client, string cpf)
        {
            try 
            {
                // The CPF and phone are reduced to digits, and "55" is put in front of the phone
                // before ClientSave's PUT places it in the URL.
                var request = new ClientRequest { CPF = cpf.GetNumericCharacters(), Phone = "55" + client.Phone.GetNumericCharacters() };
                var dotzClient = ClientGet(request);
                if (!dotzClient.Accept)
                    ClientSave(request);
            }
            catch {}
        }

        private PurchasesPostRequest CreateSalePostRequest(Coupon coupon, string dotzBalance)
        {

            PurchasesPostRequest salePost = new PurchasesPostRequest();
            salePost.items = new List<ItemView>();
            salePost.payments = new List<PurchasePaymentsView>();


            // SaleCancel deletes by this same locator string, which ties the cancel to this sale.
            salePost.locator = $"{installAttributes.ClientId}_{coupon.CouponID}";
            salePost.storeCode = installAttributes.ClientId.ToString();
            salePost.deviceCode = DeviceType.App.ToString();
            salePost.purchaseOrder = coupon.CouponID.ToString();
            // The purchase date is the local time of sending, not the coupon's own date.
            salePost.purchaseDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            salePost.shopperIdentification = coupon.PartnerClientCpfCnpj.GetNumericCharacters();
            // Point calculation is switched off on the partner side, so the points field below is
            // what counts.
            salePost.calculatePoints = false;
            salePost.purchaseValue = (double)coupon.Total;

            salePost.items = createItemViewList(coupon);
            salePost.payments = createPaymentsList(coupon.Payments);

            salePost.offerCode = fidelityProgramConfig.OfferCode;

            // With an integer conversion rate of 2, a total of 57.80 is cast to 57 and divided to
            // 28; a balance of "12.75" adds its part before the dot, 12, giving 40 points.
            salePost.points = ((int)coupon.Total / fidelityProgramConfig.CurrencyConvertion) + (dotzBalance != null ? int.Parse(dotzBalance.Split('.')[0]) : 0);


            return salePost;
        }
        /// <summary>
        /// Each coupon item becomes one entry, with the item ID used as both SKU and EAN and the
        /// coupon client's CPF digits used as the supplier identification.
        /// </summary>
        private List<ItemView> createItemViewList(Coupon coupon)
        {
            List<ItemView> itemViewList = new List<ItemView>();

            foreach (var item in coupon.Items)
            {
                ItemView itemView = new ItemView();
                itemView.sku = item.ItemID.ToString();
                itemView.ean = item.ItemID.ToString();
                itemView.quantity = (double)item.Amount;
                itemView.unitPrice = (double)item.Value;
                itemView.itemPrice = (double)item.Total;
                itemView.supplierIdentification = coupon.Client.Cpf.GetNumericCharacters();
                itemView.name = item.Item.Name;
                itemView.discount = (double)item.Discount;

                itemViewList.Add(itemView);
            }

            return itemViewList;
        }
        /// <summary>
        /// One payment entry for each coupon payment, with an empty card BIN and the type mapped by
        /// choosePurchasePaymentType.
        /// </summary>
        private List<PurchasePaymentsView> createPaymentsList(IList<CouponPayment> couponPayment)
        {
            List<PurchasePaymentsView> purchasePaymentsViewList = new List<PurchasePaymentsView>();

            foreach (var item in couponPayment)
            {
                PurchasePaymentsView purchasePaymentsView = new PurchasePaymentsView();
                purchasePaymentsView.bin = "";
                purchasePaymentsView.paymentType = choosePurchasePaymentType(item);
                purchasePaymentsView.amount = (double)item.PaymentValue;

                purchasePaymentsViewList.Add(purchasePaymentsView);
            }

            return purchasePaymentsViewList;
        }
        /// <summary>
        /// Maps local payment type IDs 1 to 5 to the partner's types; any other ID, such as 9,
        /// becomes Outros.
        /// </summary>
        private PaymentTypeView choosePurchasePaymentType(CouponPayment item)
        {
            switch (item.PaymentTypeID)
            {
                case 1:
                    return PaymentTypeView.Dinheiro;
                //Caso TEF credito.
                case 2:
                    return PaymentTypeView.Cartão_Crédito;
                // Outros casões de TEF.
                case 3:
                    return PaymentTypeView.Cartão_Débito;
                case 4:
                    return PaymentTypeView.Voucher;
                // Outros meios de pagamento.
                case 5:
                    return PaymentTypeView.Cheque;
                default:
                    return PaymentTypeView.Outros;
            }
        }

        /// <summary>
        /// Builds the POST body from local company data. Example: the phone "(21) 3456-7890" has
        /// the digits "2134567890", which give area code 21 and number 34567890.
        /// </summary>
        private DotzPreRegistrationGetResponse PreRegistrationJsonPost(string contractID)
        {
            string numbers = Library.Text.GetNumericCharacters(companyConfiguration.Phone);

            DotzPreRegistrationGetResponse creatPreRegistration = new DotzPreRegistrationGetResponse();
            creatPreRegistration.Address = new DotzAddressResponse();
            creatPreRegistration.Contact = new DotzContactRequestAndResponse();

            creatPreRegistration.Acronym = installAttributes.ClientId.ToString();
            creatPreRegistration.ContractId = DotzContractID;
            creatPreRegistration.LegalDocument = companyConfiguration.Cnpj.GetNumericCharacters();
            creatPreRegistration.Name = companyConfiguration.AlternativeName;
            creatPreRegistration.TradeName = companyConfiguration.AlternativeName;
            creatPreRegistration.Address.zipCode = companyAddress.ZipCode.GetNumericCharacters();
            creatPreRegistration.Address.number = companyAddress.StreetNumber;
            creatPreRegistration.Address.complement = companyAddress.AddressComplement;
            creatPreRegistration.Contact.name = companyConfiguration.OfficialName;
            creatPreRegistration.Contact.email = companyConfiguration.Email;
            // The phone needs at least two digits, and Convert.ToInt32 throws when the remaining
            // digits exceed the Int32 range.
            creatPreRegistration.Contact.areaCode = Convert.ToInt32(numbers.Substring(0, 2));
            creatPreRegistration.Contact.phoneNumber = Convert.ToInt32(numbers.Substring(2, numbers.Length - 2));
            creatPreRegistration.Enabled = true;

            return creatPreRegistration;
        }
        /// <summary>
        /// Returns the stored record with enabled inverted, so true becomes false and false becomes
        /// true.
        /// </summary>
        private DotzPreRegistrationRequest preRegistrationJsonPut(string companyPartnerConfig)
        {
            var response = JsonHelper.Deserialize<DotzPreRegistrationRequest>(companyPartnerConfig);

            if (response.enabled == true)
            {
                response.enabled = false;
            }
            else
            {
                response.enabled = true;
            }

            return response;
        }

        /// <summary>
        /// A device or platform number with no case below leaves that enum field at its default.
        /// </summary>
        private PostOptInRequest ClientSaveJsonPost(string userIdentifier, string contractTermCode, int deviceType, int plataform, string model)
        {
            PostOptInRequest dotzClient = new PostOptInRequest();
            dotzClient.userIdentifier = userIdentifier;
            dotzClient.contractTermCode = contractTermCode;

            switch (deviceType)
            {
                case 1:
                    dotzClient.deviceType = DeviceType.Windows;
                    break;
                case 2:
                    dotzClient.deviceType = DeviceType.Android;
                    break;
                case 3:
                    dotzClient.deviceType = DeviceType.Linux;
                    break;
                case 4:
                    dotzClient.deviceType = DeviceType.iOS;
                    break;
                case 5:
                    dotzClient.deviceType = DeviceType.App;
                    break;
            }

            switch (plataform)
            {
                case 1:
                    dotzClient.plataform = Plataform.Mobile;
                    break;
                case 2:
                    dotzClient.plataform = Plataform.Web;
                    break;
                case 3:
                    dotzClient.plataform = Plataform.Site;
                    break;
                case 4:
                    dotzClient.plataform = Plataform.Hotsite;
                    break;
                case 5:
                    dotzClient.plataform = Plataform.Pos;
                    break;
                case 6:
                    dotzClient.plataform = Plataform.Api;
                    break;
            }

            dotzClient.model = model;

            return dotzClient;
        }

        /// <summary>
        /// Copies the pagination fields and items from the API response, and the partner's name,
        /// legal document and contract ID from the stored config.
        /// </summary>
        private PurchaseGetResponse createPurchaseGetResponse(PurchasesGetResponsePaginationResponse purchasesGetResponsePaginationResponse, DotzPreRegistrationGetResponse dotzPreRegistrationGetResponse)
        {
            PurchaseGetResponse purchaseGetResponse = new PurchaseGetResponse();

            purchaseGetResponse.Purchases = new PurchasesGetResponsePaginationResponse();
            purchaseGetResponse.Purchases._pageSize = purchasesGetResponsePaginationResponse._pageSize;
            purchaseGetResponse.Purchases._page = purchasesGetResponsePaginationResponse._page;
            purchaseGetResponse.Purchases._total = purchasesGetResponsePaginationResponse._total;
            purchaseGetResponse.Purchases.items = purchasesGetResponsePaginationResponse.items;
            purchaseGetResponse.PartnerName = dotzPreRegistrationGetResponse.Name;
            purchaseGetResponse.PartnerLegalDocument = dotzPreRegistrationGetResponse.LegalDocument;
            purchaseGetResponse.PartnerContractId = dotzPreRegistrationGetResponse.ContractId;

            return purchaseGetResponse;
        }

        /// <summary>
        /// The items list is not read; only the success flag comes from the API, and the other
        /// fields are fixed values.
        /// </summary>
        private Company CompanyConverter(DotzPreRegistrationGetResponsePaginationResponseResultData responseAPI)
        {
            var company = new Company
            {
                Success = responseAPI.success,
                ContractId = DotzContractID,
                SendAcceptForm = true,
                Enabled = true
            };

            return company;
        }

        /// <summary>
        /// Reads the merchant's balance counter through FidelityProgramDataAccess, without any API
        /// call.
        /// </summary>
        public override decimal MerchantPoints()
        {
            var dataAccess = new FidelityProgramDataAccess(installAttributes, logger);
            // Requires a balance row to exist for the partner.
            CompanyPartnerConfigValue configValue = dataAccess.TotalPointsGet(PartnersEnum.Dotz, PointsValueTypeEnum.DotzBalanceOrPoints);

            var totalPoints = configValue.ConfigValue;

            return totalPoints;
        }

        /// <summary>
        /// Computes the coupon's points with a zero balance and compares them with the merchant
        /// balance: 28 points against a balance of 100 returns true, and against 20 returns false.
        /// </summary>
        public override bool CheckExistsPointsToCoupon(Coupon coupon, out decimal merchantPoints)
        {
            var request = CreateSalePostRequest(coupon, "0");
            decimal pointsCoupon = request.points;

            merchantPoints = this.MerchantPoints();

            return pointsCoupon <= merchantPoints;
        }
        public override void FidelityProgramSave(long couponID, SaleFidelity sale, decimal totalPoints)
        {
            var dataAccess = new FidelityProgramDataAccess(installAttributes, logger);

            var companyPartnerConfigValueList = dataAccess.TotalPointsList(PartnersEnum.Dotz);

            // Requires rows with type IDs 2 and 4 and at least one sale item. The sale's points
            // are added to type 2, which is saved as received points, and subtracted from type 4,
            // which is saved as the balance: received 500 and balance 1000 with 28 points become
            // 528 and 972.
            var totalPointsUsedOnWeek = companyPartnerConfigValueList.FirstOrDefault(obj => obj.ValueTypeID == 2).ConfigValue + sale.Items.First().TotalPoints;
            var remaningPointsOnWeek = companyPartnerConfigValueList.FirstOrDefault(obj => obj.ValueTypeID == 4).ConfigValue - sale.Items.First().TotalPoints;

            dataAccess.CompanyPartnerConfigValueUpdate(PartnersEnum.Dotz, PointsValueTypeEnum.DotzReceivedPoints, totalPointsUsedOnWeek.ToString());
            dataAccess.CompanyPartnerConfigValueUpdate(PartnersEnum.Dotz, PointsValueTypeEnum.DotzBalanceOrPoints, remaningPointsOnWeek.ToString());
        }
        public override void FidelityProgramSaveCouponPoints(Coupon coupon, decimal distributedPoints)
        {
            var dataAccess = new FidelityProgramDataAccess(installAttributes, logger);
            var companyPartnerConfigValueList = dataAccess.TotalPointsList(PartnersEnum.Dotz);
            decimal remaningPointsOnWeek;
            decimal totalPoints;
            decimal distributedPointsWithPartner;

            // Reverses a sale's points: they are subtracted from type 2 and added to types 4 and
            // 3, which are saved as received, balance and used. Example: 528, 972 and 0 with 28
            // points become 500, 1000 and 28.
            totalPoints = companyPartnerConfigValueList.FirstOrDefault(obj => obj.ValueTypeID == 2).ConfigValue - distributedPoints;
            remaningPointsOnWeek = companyPartnerConfigValueList.FirstOrDefault(obj => obj.ValueTypeID == 4).ConfigValue + distributedPoints;
            distributedPointsWithPartner = companyPartnerConfigValueList.FirstOrDefault(obj => obj.ValueTypeID == 3).ConfigValue + distributedPoints;

            dataAccess.CompanyPartnerConfigValueUpdate(PartnersEnum.Dotz, PointsValueTypeEnum.DotzReceivedPoints, totalPoints.ToString());
            dataAccess.CompanyPartnerConfigValueUpdate(PartnersEnum.Dotz, PointsValueTypeEnum.DotzBalanceOrPoints, remaningPointsOnWeek.ToString());
            dataAccess.CompanyPartnerConfigValueUpdate(PartnersEnum.Dotz, PointsValueTypeEnum.DotzUsedPoints, distributedPointsWithPartner.ToString());
        }

        public override SaleFidelity FinalizeSale(Coupon coupon, string invoiceJson, bool usingPoints =  false, string transactionCode = null)
        {
            // The balance check runs before the sale is sent and before FidelityProgramSave lowers
            // the balance, so it compares against the balance as it stood before this sale.
            bool pointsCheck = CheckExistsPointsToCoupon(coupon, out var merchantPoints);

            SaleFidelity saleFidelity = SendSale(coupon, invoiceJson);
            // The counters change only for a successful hold, and only when the sale does not use
            // points.
            if (saleFidelity.Success && !usingPoints)
            {
                FidelityProgramSave(coupon.CouponID, saleFidelity, merchantPoints);
            }

            // Verificando se o contrato da Dotz está ativo.
            DotzPreRegistrationRequest request = JsonHelper.Deserialize<DotzPreRegistrationRequest>(fidelityCompanyConfig.ConfigJson);

            // When the stored record is enabled and the balance did not cover the coupon,
            // CompanySave runs; on its PUT path the enabled flag is inverted before sending, so
            // the record goes out as disabled.
            if (request.enabled && !pointsCheck)
            {
                var enabler = CompanySave(request.contractId);
            }

            return saleFidelity;
        }

        public override ReceivedPointsList ReceivedPointsList()
        {
            var dataAccess = new FidelityProgramDataAccess(installAttributes, logger);
            // Each missing counter reads as zero; TotalPoints is the balance counter and
            // DistributedPoints is the received counter.
            ReceivedPointsList receivedPointsList = new ReceivedPointsList
            {
                TotalPoints = dataAccess.TotalPointsGet(PartnersEnum.Dotz, PointsValueTypeEnum.DotzBalanceOrPoints)?.ConfigValue ?? decimal.Zero,
                DistributedPoints = dataAccess.TotalPointsGet(PartnersEnum.Dotz, PointsValueTypeEnum.DotzReceivedPoints)?.ConfigValue ?? decimal.Zero
            };

            return receivedPointsList;
        }

        public override SaleFidelity PaymentCancel(string saleId, string paymentId)
        {
            throw new NotImplementedException();
        }

        public override TokenFidelity TokenGeneration(TokenFidelityRequest request)
        {
            throw new NotImplementedException();
        }

        public override TokenFidelity TokenValidation(TokenFidelityRequest request)
        {
            throw new NotImplementedException();
        }

        public override SaleFidelity FinalizePreSale(Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null)
        {
            throw new NotImplementedException();
        }

        public override SaleFidelity FinalizeApplyPreSale(Coupon coupon, string invoiceJson, string transactionCode, string id)
        {
            throw new NotImplementedException();
        }

        public override T CreateCompanyConfiguration<T>(RalsaZo.Models.Financial.PaymentType paymentType, string enabled)
        {
            throw new NotImplementedException();
        }

        public override bool SaveSendAcceptEmail(bool acceptForm)
        {
            // Records the user's accept-form choice in the stored config JSON, and CompanyGet and
            // CompanySave later read ShowPartnerActive from this record.
            var json = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigGet(PartnersEnum.Dotz).ConfigJson;

            // When the JSON deserializes to null, an empty Company is used instead, and Enabled
            // keeps its stored value or becomes false.
            var company = JsonHelper.Deserialize<Company>(json) ?? new Company();
            company.ShowPartnerActive = acceptForm;
            company.ContractId = this.DotzContractID;
            company.Enabled = company.Enabled ?? false;

            json = JsonHelper.Serialize(company);

            // The record is saved with the active flag false, and no credential argument is
            // passed.
            partnersBusiness.CompanyPartnerConfigSave(partnerID: PartnersEnum.Dotz, configJson: json, active: false);

            return true;
        }

        /// <summary>
        /// Returns true only when the content parses to an error list whose first entry has a code
        /// other than 012. No error list, an empty list, code 012 or a parse exception all give
        /// false.
        /// </summary>
        protected override bool NonError(string content, bool returnError = false)
        {
            try
            {
                var errorDotz = JsonHelper.Deserialize<DotzDefaultPreRegistrationControllerErrorsErrorData>(content);
                if (errorDotz == null || errorDotz.errors == null) return false;

                var firstError = errorDotz.errors?.FirstOrDefault();
                // 012 = The register have already been registered.
                if (firstError != null && firstError.code != "012")
                {
                    return true;
                }
                return false;
            }
            catch { return false; }
        }
    }
}
