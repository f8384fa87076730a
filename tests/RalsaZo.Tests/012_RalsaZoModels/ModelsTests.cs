using System;
using System.Collections.Generic;
using System.Linq;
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

        [Fact]
        public void CouponLinesSharingAnItemEachGetOnlyTheirOwnGrid()
        {
            var shirt = new RalsaZo.Models.Catalog.Item { Name = "Camisa" };
            var coupon = new RalsaZo.Models.Pos.Coupon
            {
                Items = new List<RalsaZo.Models.Pos.CouponItem>
                {
                    new RalsaZo.Models.Pos.CouponItem { Item = shirt, ItemGrid = new RalsaZo.Models.Catalog.ItemGrid { Name = "Azul M" } },
                    new RalsaZo.Models.Pos.CouponItem { Item = shirt, ItemGrid = new RalsaZo.Models.Catalog.ItemGrid { Name = "Verde G" } },
                }
            };

            var order = (RalsaZo.Models.ZenvoVo.Order)coupon;

            Assert.Equal(new[] { "Camisa Azul M", "Camisa Verde G" }, order.Items.Select(x => x.Name));
        }

        [Fact]
        public void MarketplaceClientKeepsAllDigitsOfFormattedCnpjAndCpf()
        {
            var client = new RalsaZo.Models.RalsaZoMarketplace.Client(1, "Loja", "Ana", "Silva", "123.456.789-09", "11.222.333/0001-81", null, null, null, true, null, 1, 1, null);

            client.Sanitaze();

            Assert.Equal(("11222333000181", "12345678909"), (client.Cnpj, client.ContactCpf));
        }

        [Fact]
        public void ScannTechPromotionKeepsProductNamesWithY()
        {
            var promotion = new RalsaZo.Models.Partners.ScannTech.Api.ScannTechPromotion(new RalsaZo.Models.Partners.ScannTech.Api.GetPromotionsResult
            {
                tipo = "LLEVA_PAGA",
                detalles = new RalsaZo.Models.Partners.ScannTech.Api.Detalles
                {
                    paga = 2,
                    condiciones = new RalsaZo.Models.Partners.ScannTech.Api.Condiciones
                    {
                        items = new List<RalsaZo.Models.Partners.ScannTech.Api.Item>
                        {
                            new RalsaZo.Models.Partners.ScannTech.Api.Item { cantidad = 3, articulos = new List<RalsaZo.Models.Partners.ScannTech.Api.Articulo> { new RalsaZo.Models.Partners.ScannTech.Api.Articulo { nombre = "Whisky" } } }
                        }
                    }
                }
            });

            Assert.Equal("Leve 3 produtos (Whisky) e pague 2", promotion.Description);
        }
    }
}
