/*
 * Tests partner integration classes with no database and no remote service. Objects whose
 * constructors read settings or the database are made by Uninitialized, which skips the
 * constructor and sets only the private fields the tested step reads. HTTP clients are pointed at
 * an HttpListener on a loopback port from Listen, and each test uses a port of its own. The
 * outgoing request is captured by ServeRequest, by ClientTests.Serve or by an inline task started
 * before the call, and each listener is stopped in a finally block. Where the call fails after it
 * sends, Record.Exception absorbs the failure so the captured request can still be checked.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using RalsaZo.Business.Partners;
using RalsaZo.Business.Partners.DeliveryApps;
using RalsaZo.Business.Partners.FitBank;
using RalsaZo.Business.Partners.Marka;
using RalsaZo.Business.Partners.MercadoPagoPoint;
using RalsaZo.Business.Partners.MMC;
using RalsaZo.Business.Partners.Migrate;
using RalsaZo.Business.Partners.OpenFinance.Pluggy;
using RalsaZo.Business.Partners.PagaLeve;
using RalsaZo.Business.Partners.Vindi;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Partners.Migrate;
using RalsaZo.Models.Sale;
using RalsaZo.Tests.AuthorizationClient;
using Xunit;
using OpenDelivery = RalsaZo.Models.Partners.DeliveryApps.OpenDelivery;

namespace RalsaZo.Tests.Business
{
    public class PartnersSubfoldersTests
    {
        [Fact]
        public void MarkaReplyIsMappedByElementName()
        {
            // The reply sits inside a SOAP envelope, and acoesfidelizacao lists the action letters
            // A and H; the matching acao_A and acao_H elements are read into the response.
            var response = MarkaApiClient.PushXDocument(
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><r>" +
                "<acoesfidelizacao>AH</acoesfidelizacao>" +
                "<acao_A_cadastro><nome>Ana</nome><cpf>123</cpf><coderro>0</coderro></acao_A_cadastro>" +
                "<acao_H_saldo><saldodisponivel>12.5</saldodisponivel><saldototal>20</saldototal><coderro>0</coderro></acao_H_saldo>" +
                "</r></soap:Body></soap:Envelope>");

            Assert.Equal("Ana", response.acao_A_cadastro.nome);
            Assert.Equal(12.5m, response.acao_H_saldo.saldodisponivel);
            Assert.Equal(20m, response.acao_H_saldo.saldototal);
            // Action B is not in the reply, so its property stays null.
            Assert.Null(response.acao_B_Ticket_de_Ofertas);
        }

        [Fact]
        public void MarkaReplyWithoutActionsThrowsServiceMessage()
        {
            // This reply has no acoesfidelizacao element but has coderro 9, so PushXDocument
            // throws with the msgerro text as the message. Assert.Throws checks the exact type, so
            // a subclass of Exception would fail here.
            var ex = Assert.Throws<Exception>(() => MarkaApiClient.PushXDocument("<r><coderro>9</coderro><msgerro>Cartao invalido</msgerro></r>"));
            Assert.Equal("Cartao invalido", ex.Message);
        }

        [Fact]
        public void MarkaTokenReplyIsReadFromItsNamespace()
        {
            // Every element is in the default namespace set on the root, and the token and the
            // numeric coderro must be read from that namespace.
            var token = MarkaApiClient.PushXDocumentForGeraToken("<x xmlns=\"http://tempuri.org/\"><retornatoken><token>abc</token><coderro>3</coderro><msgerro>m</msgerro></retornatoken></x>");

            Assert.Equal("abc", token.token);
            Assert.Equal(3, token.coderro);
        }

        [Fact]
        public void PagaLeveItemPriceIsSentInCentsLikeTheOrderAmount()
        {
            // CreateOrderItemList is a private instance method, so it is found and invoked through
            // reflection.
            var build = typeof(PagaleveBusiness).GetMethod("CreateOrderItemList", BindingFlags.NonPublic | BindingFlags.Instance);
            var saleItems = new List<SaleOrderItem> { new SaleOrderItem { Name = "Caneta", Value = 12.34m, Amount = 2, Item = new RalsaZo.Models.Catalog.Item { ItemID = 5 } } };

            // The business is built with fake install 7 and a null second argument; this method
            // needs nothing beyond those.
            var items = (List<RalsaZo.Models.Partners.PagaLeve.Item>)build.Invoke(new PagaleveBusiness(InstallAttributes.CreateFake(7), null), new object[] { saleItems });

            // A price of 12.34 must come out as 1234, which is the price times 100 in cents, while
            // the quantity of 2 passes through unchanged.
            Assert.Equal((1234m, 2), (items[0].Price, items[0].Quantity));
        }

        [Fact]
        public void PagaLeveCheckoutCarriesTheConfiguredSubsidiary()
        {
            var listener = Listen(19492);
            try
            {
                // GetContext blocks until the client's request arrives, so it runs on the thread
                // pool while the call is made on this thread; the task answers with an empty
                // response and returns the Subsidiary-Id header.
                var subsidiary = Task.Run(() => { var context = listener.GetContext(); context.Response.Close(); return context.Request.Headers["Subsidiary-Id"]; });
                // Only the REST client, based at the local listener, and the logger are set; every
                // other field keeps its default.
                var client = Uninitialized<PagaLeveApiClient>(("restClient", new RestSharp.RestClient("http://127.0.0.1:19492")), ("logger", new BusinessRootTests.SettingsLogger()));
                // CreateCheckout is non-public. Its first argument is created by Activator with
                // non-public constructors allowed, so it is an empty instance of whatever type
                // that parameter declares.
                var create = typeof(PagaLeveApiClient).GetMethod("CreateCheckout", BindingFlags.NonPublic | BindingFlags.Instance);

                // The empty reply carries no checkout URL to read.
                Record.Exception(() => create.Invoke(client, new[] { Activator.CreateInstance(create.GetParameters()[0].ParameterType, true), "token" }));

                // The test setting PagaLeve:SubsidiaryId.
                Assert.Equal("filial-7", subsidiary.Result);
            }
            finally
            {
                // Stopping the listener in finally frees port 19492 even when an assert fails.
                listener.Stop();
            }
        }

        [Fact]
        public void OpenDeliveryPrepaidMethodTakesAccountPaymentTypeAndPendingOneIsLookedUp()
        {
            // The constructor reads the partner config from the database, so only what this step uses is set.
            var business = Uninitialized<OpenDeliveryBusiness>(("_account", new DeliveryAppsPartnerAccount { PaymentTypeID = 9 }), ("installAttributes", InstallAttributes.CreateFake(7)), ("logger", new BusinessRootTests.SettingsLogger()));
            // One CASH method covers the whole 30, once as prepaid and then as pending.
            var payments = new OpenDelivery.Payments { prepaid = 30m, methods = new List<OpenDelivery.Method> { new OpenDelivery.Method { method = "CASH", value = 30m } } };

            // When the order is prepaid, the method becomes the account's payment type, so Code is
            // the string 9.
            Assert.Equal("9", business.AddDeliveryAppsOrderPayment(payments)[0].Code);
            payments.prepaid = 0m; payments.pending = 30m;
            // When the order is pending, the method is looked up through
            // DeliveryAppsPaymentTypeListByPartner, and the message of the failed lookup names it.
            Assert.Contains("DeliveryAppsPaymentTypeListByPartner", Assert.Throws<InvalidOperationException>(() => business.AddDeliveryAppsOrderPayment(payments)).Message);
        }

        /// <summary>
        /// Assert.Throws requires exactly ConfigurationErrorsException, and its message must name
        /// the missing FitBank:ApiUrl key.
        /// </summary>
        [Fact]
        public void FitBankProxyFromLoggerAndConfigCreatesItsClient()
        {
            // The client reads the FitBank settings, which the tests leave out.
            Assert.Contains("FitBank:ApiUrl", Assert.Throws<ConfigurationErrorsException>(() => new FitBankApiProxy(null, new RalsaZo.Models.Partners.FitBank.UserConfig())).Message);
        }

        // Saves the partner settings nowhere: the tests have no database.
        class UnsavedPartnersBusiness : PartnersBusiness
        {
            /// <summary>
            /// The base gets fake install 7 and a null second argument.
            /// </summary>
            public UnsavedPartnersBusiness() : base(InstallAttributes.CreateFake(7), null) { }
            public override CompanyPartnerConfig CompanyPartnerConfigSave(PartnersEnum partnerID, string configJson, string credentialJson = null, bool active = true) => null;
        }

        // An object built without its constructor (which reads settings or the database), with the given private fields set.
        internal static T Uninitialized<T>(params (string, object)[] fields) => (T)Uninitialized(typeof(T), fields);

        /// <summary>
        /// Reflection lookup uses NonPublic and Instance, which finds the type's own private fields
        /// and inherited protected or internal ones, but not private fields declared on a base
        /// class. A name that is not found makes GetField return null, and SetValue then throws.
        /// </summary>
        static object Uninitialized(Type type, params (string, object)[] fields)
        {
            // GetUninitializedObject runs no constructor and no field initializer, so every field
            // that is not set below stays null or zero.
            var instance = FormatterServices.GetUninitializedObject(type);
            foreach (var (name, value) in fields)
                type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(instance, value);
            return instance;
        }

        // Answers one request with status 200 and no body, and hands back the request's path and body.
        static Task<string> ServeRequest(HttpListener listener)
        {
            return Task.Run(() =>
            {
                var context = listener.GetContext();
                // The path and body are joined by a single space, which lets callers match the
                // path with StartsWith on the path plus a space, as the lead test does.
                string request = context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                return request;
            });
        }

        /// <summary>
        /// Each test calls this with its own port, because Start fails when the prefix is already
        /// registered.
        /// </summary>
        internal static HttpListener Listen(int port)
        {
            var listener = new HttpListener();
            // HttpListener requires the prefix to end with a slash; this prefix accepts every path
            // on that port.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            return listener;
        }

        [Fact]
        public void MeuMercadoEmCasaLeadCarriesAnElevenDigitMobileNumber()
        {
            // The marketplace address is the test setting DeliveryApp:MMC:ApiUrl.
            var listener = Listen(19471);
            try
            {
                // Started before the call so the request is answered while the business waits on
                // it.
                var posted = ServeRequest(listener);
                // This business is built through its real constructor, with
                // UnsavedPartnersBusiness so that saving the partner config has no effect.
                var business = new MeuMercadoEmCasaBusiness(InstallAttributes.CreateFake(7), new BusinessRootTests.SettingsLogger(), new UnsavedPartnersBusiness());

                // The partner transaction is saved last, to the database the tests lack.
                Record.Exception(() => business.RequestNewCompanyRegistration(new RalsaZo.Models.Partners.MMC.CompanyRegistration { CorporateName = "Mercado", Phone = "11987654321" }));

                Assert.StartsWith("/v1/lead/add ", posted.Result);
                // The phone given as the string 11987654321 must be sent as an unquoted JSON
                // number that keeps all eleven digits.
                Assert.Contains("\"fone\":11987654321", posted.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void IFoodPauseStartsNowInUtc()
        {
            var listener = Listen(19491);
            try
            {
                // The pause, then the status read back.
                var posted = ServeRequest(listener).ContinueWith(t => { ClientTests.Serve(listener, 200, "[]").Wait(); return t.Result; });
                // The posted task returns only the first request, the pause; the status read that
                // follows is answered with 200 and an empty JSON array.
                var business = IFood(19491);

                // The call must make both requests, because the posted task ends only after the
                // second one has been served.
                business.MerchantInterrupt();

                // The fake install is in America/Sao_Paulo.
                var start = DateTime.ParseExact(System.Text.RegularExpressions.Regex.Match(posted.Result, "\"start\":\"([^\"]+)\"").Groups[1].Value, "yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
                // The start is taken from the first request's body and must fall within the last
                // minute of UTC. A local time written with a Z suffix would be hours off and fail
                // this range.
                Assert.InRange(start, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void IFoodDriverIsRequestedWithAPost()
        {
            var listener = Listen(19493);
            try
            {
                // The task returns the HTTP method and the path together, so one comparison checks
                // both the verb and the order code placed in the path.
                var sent = Task.Run(() => { var context = listener.GetContext(); context.Response.Close(); return context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath; });
                var business = IFood(19493);

                business.DeliveryRequestDriver(new DeliveryAppsOrderStatus { OrderExternalCode = "o1" });

                // The external code o1 of the order becomes the path segment after orders/.
                Assert.Equal("POST /order/v1.0/orders/o1/requestDriver", sent.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        // The iFood business of a signed-in merchant, sending to this machine's port. The class is internal, so it is
        // built by name; its constructor reads the partner config from the database.
        private static DeliveryAppsIntegrationBusiness IFood(int port)
        {
            // GetType takes the full type name and returns null when no type in that assembly has
            // it.
            var type = typeof(DeliveryAppsIntegrationBusiness).Assembly.GetType("RalsaZo.Business.Partners.DeliveryApps.IFoodBusiness");
            // The account is active with a Bearer token that expires one hour from now and
            // merchant id m, and _apiUrl points at the given local port.
            return (DeliveryAppsIntegrationBusiness)Uninitialized(type, ("_apiUrl", "http://127.0.0.1:" + port), ("_account", new DeliveryAppsPartnerAccount { IsActive = true, Token = "Bearer t", ExpiredToken = DateTime.Now.AddHours(1), MerchantId = "m" }), ("installAttributes", InstallAttributes.CreateFake(7)), ("logger", new BusinessRootTests.SettingsLogger()));
        }

        [Fact]
        public void MercadoPagoPointRefundListReadsEveryRefundOfThePayment()
        {
            var listener = Listen(19494);
            try
            {
                // The reply holds two refunds of payment 7, with ids 1 and 2.
                ClientTests.Serve(listener, 200, "[{\"id\":1,\"payment_id\":7,\"status\":\"approved\"},{\"id\":2,\"payment_id\":7,\"status\":\"approved\"}]");
                var client = new MercadoPagoPointApiClient(new BusinessRootTests.SettingsLogger());

                // The config carries the local base address and an access token t, and its other
                // arguments are null or false.
                var refunds = client.GetPaymentRefundList(7, new RalsaZo.Models.Partners.MercadoPagoPoint.ApiConfig("http://127.0.0.1:19494", null, null, null, false, new RalsaZo.Models.Partners.MercadoPagoPoint.ApiToken { AccessToken = "t" }));

                // The error message is passed to Assert.True, so a failed call shows its reason.
                Assert.True(refunds.Success, refunds.ErrorMessage);
                // Both refunds are kept, in the order the reply lists them.
                Assert.Equal(new long[] { 1, 2 }, refunds.Result.ConvertAll(refund => refund.Id));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void MigrateSavedConfigurationIsTheOneThisInstanceReturns()
        {
            // The configuration held at the start has token old, and the partners business returns
            // null without saving anything.
            var business = Uninitialized<MigrateBusiness>(("partnersBusiness", new UnsavedPartnersBusiness()), ("migrateClientConfiguration", new MigrateClientConfiguration { AccessToken = "old" }));

            business.SaveClientConfiguration(new MigrateClientConfiguration { AccessToken = "new" });

            // Nothing is stored anywhere, so new can only come back if this instance keeps the
            // configuration it was given to save.
            Assert.Equal("new", business.GetToken());
        }

        [Fact]
        public void PluggyTransactionListReadsEveryPageOfTheRange()
        {
            var listener = Listen(19472);
            try
            {
                // Two replies are served in sequence: first page 1 of 2 with ids a and b, then
                // page 2 with id c. The second Serve starts only after the first request has been
                // answered.
                ClientTests.Serve(listener, 200, "{\"total\":3,\"totalPages\":2,\"page\":1,\"results\":[{\"id\":\"a\"},{\"id\":\"b\"}]}").ContinueWith(t => ClientTests.Serve(listener, 200, "{\"total\":3,\"totalPages\":2,\"page\":2,\"results\":[{\"id\":\"c\"}]}").Wait());
                var client = Uninitialized<PluggyApiClient>(("restClient", new RestSharp.RestClient("http://127.0.0.1:19472")), ("logger", new BusinessRootTests.SettingsLogger()));

                // The range is March 1 to March 31, 2024; the key and account id are opaque
                // strings that the listener ignores.
                var transactions = client.TransactionList("key", "acc", new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

                // Results from both pages are joined in page order, so three ids come from two
                // requests.
                Assert.Equal(new[] { "a", "b", "c" }, transactions.ConvertAll(t => t.Id));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void VindiPeriodUsageListAsksForThePeriodsUsages()
        {
            var listener = Listen(19473);
            try
            {
                // The task's result is the path of the request, which is compared after the call.
                var served = ClientTests.Serve(listener, 200, "{\"usages\":[]}");
                var client = Uninitialized<VindiApiClient>(("restClient", new RestSharp.RestClient("http://127.0.0.1:19473")), ("logger", new BusinessRootTests.SettingsLogger()));

                // Period 12 becomes part of the path, and the empty usages array is read as an
                // empty list, not null.
                Assert.Empty(client.PeriodUsageList(12).usages);
                Assert.Equal("/v1/periods/12/usages", served.Result);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
