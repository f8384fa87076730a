/*
 * Checks the TEF provider returned for TEFTypeEnum.Sitef: store-code validation in SetConfig, the
 * two-step management menu, reading the NSU and the authorization code from returned fields, and
 * turning a comma-decimal amount into cents.
 */
using RalsaZo.Library.TEF;
using RalsaZo.Library.TEF.Models;
using Xunit;

namespace RalsaZo.Tests.LibraryTEF
{
    // Runs the Sitef provider against the CliSiTef32I stand-in (stubs/CliSiTef32I), as CyraRel's TEF calls do.
    public class SitefTests
    {
        [Fact]
        public void SetConfigRejectsABadStoreCode()
        {
            // This config differs from the accepted one in the next test only by Store, so the
            // rejection comes from the store code.
            var bad = TEFProvider.Instance(TEFTypeEnum.Sitef).SetConfig(new TEFConfig { TefType = TEFTypeEnum.Sitef, ServerAddress = "127.0.0.1", Store = "LOJA-01", Terminal = "SE000001", DocumentNumber = "12345678000199", PinpadPort = "AUTO_USB" });
            Assert.False(bad.Success);
            Assert.Contains("Código da loja inválido", bad.Message);
        }

        [Fact]
        public void ManagementMenuSendsTheChosenOption()
        {
            var sitef = TEFProvider.Instance(TEFTypeEnum.Sitef);
            Assert.True(sitef.SetConfig(new TEFConfig { TefType = TEFTypeEnum.Sitef, ServerAddress = "127.0.0.1", Store = "00000000", Terminal = "SE000001", DocumentNumber = "12345678000199", PinpadPort = "AUTO_USB" }).Success);
            // Called without a Value, the menu lists its options; called again with Value "1", it
            // runs that option and reports the outcome in Prompt.
            Assert.Contains(sitef.GetManagementMenu(new TEFRequest { TefType = TEFTypeEnum.Sitef }).Options, o => o.Label == "Teste de comunicacao");
            Assert.StartsWith("Comunicacao com o SiTef OK", sitef.GetManagementMenu(new TEFRequest { TefType = TEFTypeEnum.Sitef, Value = "1" }).Prompt);
        }

        [Fact]
        public void AuthCodeIsReadApartFromTheNsu()
        {
            // Fields are keyed by Label: "133" must be read as the NSU and "135" as the
            // authorization code, each kept as a separate value.
            var data = new RalsaZo.Library.TEF.Models.Sitef.SitefData(new System.Collections.Generic.List<TEFSelectOption> { new TEFSelectOption { Label = "133", Value = "000042" }, new TEFSelectOption { Label = "135", Value = "A1B2C3" } });

            Assert.Equal("000042", data.GetNSU());
            Assert.Equal("A1B2C3", data.GetAuthCode());
        }

        [Fact]
        public void CommaDecimalAmountGivesCents()
        {
            // "12,50" gives "1250": the comma is read as the decimal separator and the result is
            // the amount in cents with no separator.
            Assert.Equal("1250", TEFUtils.FormatToTEFValue("12,50"));
        }
    }
}
