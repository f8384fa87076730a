/*
 * Drives the payment-terminal and scale jobs of the running host over HTTP and checks the JSON
 * they answer. Each test first reads host.MainForm, which makes the shared fixture start the host.
 * The TEF test is one ordered conversation: configure, start a sale, answer its prompts, confirm,
 * cancel, then open the management menu. Each Continue answers the prompt left pending by the call
 * before it, so the steps cannot be reordered. The scale tests write static configuration and an
 * environment variable just before posting, so each outcome depends on the values set right above
 * the call.
 */
using System;
using System.IO;
using CyraRel;
using Newtonsoft.Json;
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.TEF.Models;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The TEF and scale jobs posted to the started program, against the CliSiTef32I and LePeso stand-ins
    /// </summary>
    [Collection("CyraRel host")]
    public class DeviceHostTests
    {
        readonly CyraRelHostFixture host;

        public DeviceHostTests(CyraRelHostFixture host) { this.host = host; }

        /// <summary>
        /// Serializes the request, posts it to /Message/{job} and parses only the body (Item2) of
        /// the reply, ignoring the HTTP status. When Call gets no answer the body is empty,
        /// Json.NET returns null for it, and the test fails on the first member it reads.
        /// </summary>
        static TEFResponse Tef(string job, object request) => JsonConvert.DeserializeObject<TEFResponse>(MessageHostTests.Call("POST", job, JsonConvert.SerializeObject(request)).Item2);

        /// <summary>
        /// Every request carries the same coupon number, coupon date and operator, so all calls in
        /// a test refer to one coupon. Value changes meaning by step: the amount, a menu choice, a
        /// typed field or a serialized payload.
        /// </summary>
        static TEFRequest Request(string value) =>
            new TEFRequest { TefType = TEFTypeEnum.Sitef, Value = value, CouponNumber = "701", CouponDate = "13/12/2026 12:00:00", Operator = "1" };

        static TEFResponse Continue(string value) => Tef("TEFContinueTransaction", Request(value));

        [Fact]
        public void TefSaleConfirmCancelAndManagementMenu()
        {
            Assert.NotNull(host.MainForm);
            Assert.True(Tef("TEFSetConfig", new TEFConfig { TefType = TEFTypeEnum.Sitef, ServerAddress = "127.0.0.1", Store = "00000000", Terminal = "SE000001", DocumentNumber = "12345678000199", PinpadPort = "AUTO_USB" }).Success);
            Assert.Equal(TEFInteractionType.RequireUserSelectedData, Tef("TEFStartTransaction", Request("12.50")).InteractionType);
            // Choosing option 1 at the first selection leads to the card-number prompt. The three
            // Continue calls that follow answer the next prompts in order, and the last of them
            // returns the finished sale.
            Assert.Equal("Digite o numero do cartao", Continue("1").Prompt);
            Continue("4111111111111111");
            Continue("1239");
            var sale = Continue("123");
            Assert.Equal("VISA CRÉDITO", sale.Message);
            // The sale stays pending until it is confirmed, so the pending count goes from 1 to 0
            // across the confirmation.
            Assert.Equal("1", Tef("TEFGetPendentTransactions", Request(null)).Value);
            Assert.True(Tef("TEFConfirmTransaction", Request(JsonConvert.SerializeObject(new TEFConfirmation { Confirm = true }))).Success);
            Assert.Equal("0", Tef("TEFGetPendentTransactions", Request(null)).Value);
            // The sale's Value is serialized back to name the transaction to cancel. The
            // cancellation then asks for a selection, and after it a confirmation showing the
            // 12,50 amount of the sale.
            Assert.Equal(TEFInteractionType.RequireUserSelectedData, Tef("TEFCancelTransaction", Request(JsonConvert.SerializeObject(sale.Value))).InteractionType);
            Assert.Equal("Confirma o cancelamento de R$ 12,50?", Continue("1").Prompt);
            Assert.Equal(TEFInteractionType.TransactionDone, Continue("0").InteractionType);
            Assert.Contains(Tef("TEFGetManagementMenu", Request(null)).Options, o => o.Label == "Teste de comunicacao");
            Assert.StartsWith("Comunicacao com o SiTef OK", Continue("1").Prompt);
        }

        [Fact]
        public void ScaleReadWeightReadsTheConfiguredScale()
        {
            Assert.NotNull(host.MainForm);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scale-stub-host")).FullName;
            File.WriteAllText(Path.Combine(folder, "COM17"), "1.250 12.90");
            // The file is named after the configured port and holds 1.250 and 12.90. The expected
            // TotalPrice of 16.13 is 1.250 × 12.90 = 16.125 rounded to two places.
            Environment.SetEnvironmentVariable("SCALE_STUB_DIR", folder);
            UtilsConfiguration.ScaleModel = ScaleModelsEnum.UranoPOP;
            UtilsConfiguration.ScaleConfiguration = new ScaleConfiguration { SerialPort = "COM17" };
            var answer = MessageHostTests.Call("POST", "ScaleReadWeight", "{}").Item2;
            Assert.Contains("\"Weight\":1.250", answer);
            Assert.Contains("\"TotalPrice\":16.13", answer);
        }

        [Fact]
        public void ScaleReadWeightWithoutAScaleIsRefused()
        {
            Assert.NotNull(host.MainForm);
            // With ScaleModelsEnum.Null the job answers with a refusal message instead of a
            // weight.
            UtilsConfiguration.ScaleModel = ScaleModelsEnum.Null;
            Assert.Contains("Balança não configurada!", MessageHostTests.Call("POST", "ScaleReadWeight", "{}").Item2);
        }
    }
}
