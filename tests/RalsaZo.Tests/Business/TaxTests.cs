using System.Data;
using System.Linq;
using RalsaZo.Business.Tax;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using Xunit;
using Column = RalsaZo.Business.Tax.TaxCalcBusiness.FileCollumnTypes;

namespace RalsaZo.Tests.Business
{
    public class TaxTests
    {
        [Fact]
        public void ExportedTaxRuleValuesGoToTheColumnTheirCstAndModelCallFor()
        {
            var business = new TaxCalcBusiness(InstallAttributes.CreateFake(7), null);

            var icmsNfeCst0 = business.ValidationTaxCalc(new ExportTaxCalc { TaxTributeName = "ICMS", InvoiceModelName = "NF-e", TaxCstCode = 0, SubstitutionAliquote = 12 });
            Assert.Equal(Column.DifalAliquote, icmsNfeCst0.Single().ColumnName);

            var icmsNfeCst60 = business.ValidationTaxCalc(new ExportTaxCalc { TaxTributeName = "ICMS", InvoiceModelName = "NF-e", TaxCstCode = 60, TaxCstName = "60", IsNotPayer = "Não", SubstitutionAliquote = 18, FixedPrice = 5, TaxIcmsSTModeName = "Pauta (R$)", FcpAliquote = 2 });
            Assert.Equal(new[] { Column.SubstitutionAliquote, Column.IcmsStWithheldPreviously, Column.FcpTaxSubstitution }, icmsNfeCst60.Select(x => x.ColumnName).ToArray());

            var nfceCst60 = business.ValidationTaxCalc(new ExportTaxCalc { TaxTributeName = "ICMS", InvoiceModelName = "NFC-e", TaxCstCode = 60, FixedPrice = 5, TaxIcmsSTModeName = "Pauta (R$)", FcpAliquote = 2 });
            Assert.Equal(new[] { Column.FixedPrice, Column.FcpAliquote }, nfceCst60.Select(x => x.ColumnName).ToArray());
            Assert.Equal("5", nfceCst60[0].Value);
        }

        [Fact]
        public void TaxRuleSheetWithoutTheModelColumnsIsRefusedAsAWhole()
        {
            var sheet = new DataTable();
            sheet.Columns.Add("imposto/taxa");
            sheet.Rows.Add("ICMS");

            var result = new TaxCalcBusiness(InstallAttributes.CreateFake(7), null).ValidateImportFile(sheet, false);

            Assert.Contains("Coluna \"CFOP\" não encontrada", result.ErrorsFile);
            Assert.DoesNotContain("Imposto/Taxa", result.ErrorsFile);
            Assert.Empty(result.TaxCalcListExport);
        }
    }
}
