using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using Xunit;

namespace RalsaZo.Tests.Models
{
    public class ModelsTests
    {
        [Theory]
        [InlineData(2.5, 3.5, 2.5)]
        [InlineData(0.0, 3.5, 3.5)]
        [InlineData(-1.0, null, 0.0)]
        public void OperationItemCostFallsBackToCostValue(double? cost, double? costValue, double expected)
        {
            Assert.Equal(expected, new OperationItem { Cost = cost, CostValue = costValue }.GetCostValue());
        }

        [Fact]
        public void InvoiceTaxMatrixKeepsOnlyRulesInForceToday()
        {
            var invoice = new RalsaZo.Models.Fiscal.Invoice
            {
                taxMatrix = new List<TaxCalc>
                {
                    new TaxCalc { TaxCalcID = 1 },
                    new TaxCalc { TaxCalcID = 2, EndDate = DateTime.Today.AddDays(-1) },
                    new TaxCalc { TaxCalcID = 3, StartDate = DateTime.Today, EndDate = DateTime.Today },
                    new TaxCalc { TaxCalcID = 4, StartDate = DateTime.Today.AddDays(1) },
                }
            };

            Assert.Equal(new[] { 1, 3 }, invoice.taxMatrix.ConvertAll(x => x.TaxCalcID));
            Assert.Null(new RalsaZo.Models.Fiscal.Invoice().taxMatrix);
        }

        [Fact]
        public void FakeInstallUsesBrasiliaTimeOffWindows()
        {
            var install = InstallAttributes.CreateFake(7);

            Assert.Equal("America/Sao_Paulo", install.TimeZoneName);
            Assert.Equal("America/Cuiaba", InstallAttributes.GetTimezoneNameByOS("Central Brazilian Standard Time"));
            Assert.InRange((install.GetNow() - DateTime.UtcNow.AddHours(-3)).TotalMinutes, -1, 1);
        }
    }
}
