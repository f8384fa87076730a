/*
 * Checks behaviour of model classes: cost fallback, date filtering of tax rules, time zone naming,
 * coupon-to-order conversion, input trimming, promotion text, zip entry reading, spreadsheet
 * cells, CNAB return parsing and contract building. Many of the remaining tests deserialize a
 * short JSON string with Json.NET into a partner model. They then check that a number keeps its
 * fraction or that a key survives serialising back. Each test builds its own inputs inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using Xunit;

namespace RalsaZo.Tests.Models
{
    public class ModelsTests
    {
        /// <summary>
        /// A positive Cost wins. A zero Cost falls back to CostValue, and -1 with no CostValue
        /// gives 0.
        /// </summary>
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

            // The rule with no dates is kept, and so is the one whose start and end are both
            // today. The rule that ended yesterday and the one starting tomorrow are dropped, so
            // both date bounds are inclusive.
            Assert.Equal(new[] { 1, 3 }, invoice.taxMatrix.ConvertAll(x => x.TaxCalcID));
            // An invoice whose matrix was never set keeps it null rather than an empty list.
            Assert.Null(new RalsaZo.Models.Fiscal.Invoice().taxMatrix);
        }

        [Fact]
        public void FakeInstallUsesBrasiliaTimeOffWindows()
        {
            // A fake install must report the São Paulo zone name. Its GetNow must be within one
            // minute of UTC minus three hours.
            var install = InstallAttributes.CreateFake(7);

            Assert.Equal("America/Sao_Paulo", install.TimeZoneName);
            // A Windows time zone ID must map to its IANA name.
            Assert.Equal("America/Cuiaba", InstallAttributes.GetTimezoneNameByOS("Central Brazilian Standard Time"));
            Assert.InRange((install.GetNow() - DateTime.UtcNow.AddHours(-3)).TotalMinutes, -1, 1);
        }

        [Fact]
        public void CouponLinesSharingAnItemEachGetOnlyTheirOwnGrid()
        {
            // Both coupon lines share one Item object and differ only in their grid.
            var shirt = new RalsaZo.Models.Catalog.Item { Name = "Camisa" };
            var coupon = new RalsaZo.Models.Pos.Coupon
            {
                Items = new List<RalsaZo.Models.Pos.CouponItem>
                {
                    new RalsaZo.Models.Pos.CouponItem { Item = shirt, ItemGrid = new RalsaZo.Models.Catalog.ItemGrid { Name = "Azul M" } },
                    new RalsaZo.Models.Pos.CouponItem { Item = shirt, ItemGrid = new RalsaZo.Models.Catalog.ItemGrid { Name = "Verde G" } },
                }
            };

            // The explicit conversion must name each order line by the item name, a space and that
            // line's own grid. Sharing the item must not let one grid leak into the other line.
            var order = (RalsaZo.Models.ZenvoVo.Order)coupon;

            Assert.Equal(new[] { "Camisa Azul M", "Camisa Verde G" }, order.Items.Select(x => x.Name));
        }

        [Fact]
        public void MarketplaceClientKeepsAllDigitsOfFormattedCnpjAndCpf()
        {
            // The fifth and sixth arguments carry a formatted CPF and CNPJ. Sanitaze must remove
            // the punctuation and keep every digit: 14 for the CNPJ and 11 for the CPF.
            var client = new RalsaZo.Models.RalsaZoMarketplace.Client(1, "Loja", "Ana", "Silva", "123.456.789-09", "11.222.333/0001-81", null, null, null, true, null, 1, 1, null);

            client.Sanitaze();

            Assert.Equal(("11222333000181", "12345678909"), (client.Cnpj, client.ContactCpf));
        }

        [Fact]
        public void MarketplaceClientMessageIsCutToItsMaximumLength()
        {
            // A 150-character message, passed as the eleventh argument, must be cut to its first
            // 100 characters.
            var client = new RalsaZo.Models.RalsaZoMarketplace.Client(1, "Loja", "Ana", "Silva", null, null, null, null, null, true, new string('a', 150), 1, 1, null);

            client.Sanitaze();

            Assert.Equal(new string('a', 100), client.Message);
        }

        [Fact]
        public void ScannTechPromotionKeepsProductNamesWithY()
        {
            // Builds a buy-3-pay-2 promotion with one article. The Portuguese description must
            // keep the y in the article name unchanged.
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

        [Fact]
        public void ZipEntryStreamContentReadsTheWholeEntry()
        {
            // The zip is written to memory and read back from a copy of its bytes, so nothing
            // touches the disk.
            var zip = new MemoryStream();
            // The third argument leaves the memory stream open after the archive is disposed.
            // Disposing the archive finishes writing the zip, so the bytes are copied only after
            // that.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("nf/123/notas.csv").Open()))
                writer.Write("numero;serie");

            var copy = new MemoryStream();
            // The archive is reopened in read mode from the written bytes.
            using (var archive = new ZipArchive(new MemoryStream(zip.ToArray()), ZipArchiveMode.Read))
            using (var entry = new ZipEntryInfo(archive.Entries[0], true))
                entry.StreamContent.CopyTo(copy);

            // The copied content must equal the whole text written to the entry.
            Assert.Equal("numero;serie", Encoding.UTF8.GetString(copy.ToArray()));
        }

        [Fact]
        public void EmissorBrabedorEmptyInvoiceNumberCellReadsAsNull()
        {
            var table = new DataTable();
            table.Columns.Add("NÚMERO DA NOTA");
            var row = table.NewRow();
            // The row is added without a value, so its cell under the spreadsheet header holds
            // DBNull.
            table.Rows.Add(row);

            // Reading the invoice number from that empty cell must give null.
            Assert.Null(RalsaZo.Models.Fiscal.EmissorBrabedorImportFileColumn.InvoiceNumber.GetDataRowValue(row));
        }

        [Fact]
        public void LojaIntegradaOrderListingWithNullModificationDateStillLoads()
        {
            // A null modification date must not stop the listing from loading.
            var list = JsonConvert.DeserializeObject<RalsaZo.Models.B2cIntegration.LojaIntegrada.LojaIntegradaSaleOrderList>(
                "{\"objects\":[{\"numero\":7,\"data_modificacao\":null}]}");

            Assert.Equal(7, list.objects[0].numero);
        }

        [Fact]
        public void AnotaAIOrderWithDeliveryFeeInCentsLoads()
        {
            // The fractional delivery fee must load as the decimal 5.5.
            var order = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI.Order>(
                "{\"success\":true,\"info\":{\"total\":30.5,\"deliveryFee\":5.5}}");

            Assert.Equal(5.5m, order.info.deliveryFee);
        }

        [Fact]
        public void LojaIntegradaPriceUpdateKeepsPromotionalCents()
        {
            // The promotional price must keep its cents as the decimal 19.9.
            var request = JsonConvert.DeserializeObject<RalsaZo.Models.B2cIntegration.LojaIntegrada.PriceUpdateRequest>("{\"cheio\":29.9,\"promocional\":19.9}");

            Assert.Equal(19.9m, request.promocional);
        }

        [Fact]
        public void LoggiAddressKeepsFractionalCoordinates()
        {
            // Both coordinates must keep their fractional digits.
            var address = JsonConvert.DeserializeObject<RalsaZo.Models.Carrier.Loggi.AddressObject>("{\"lat\":-23.5613,\"lng\":-46.6565}");

            Assert.Equal(new[] { -23.5613, -46.6565 }, new double[] { address.Lat, address.Lng });
        }

        [Fact]
        public void Bs2TedReplyKeepsTheCentsOfTheAmount()
        {
            // The transfer amount must keep its cents, 150.75.
            var reply = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.Bs2.Bs2TedResponse>("{\"id\":\"t1\",\"valor\":150.75}");

            Assert.Equal(150.75, reply.valor);
        }

        [Fact]
        public void LetsBankReceivedPixKeepsTheCentsOfTheAmount()
        {
            // The received Pix amount must keep its cents as the decimal 25.9.
            var detail = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.LetsBank.Pix.PixTransactionDetailResponse>("{\"receivedMovementPix\":{\"documentValue\":25.9}}");

            Assert.Equal(25.9m, detail.receivedMovementPix.documentValue);
        }

        [Fact]
        public void LetsBankSentPixKeepsTheCentsOfTheAmount()
        {
            // The same amount sits at three nesting levels, and each level must keep its cents.
            var sent = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.LetsBank.Pix.PixTransactionDetailResponse>(
                "{\"sentMovementPix\":{\"documentValue\":25.9,\"movementVoucher\":{\"documentValue\":25.9,\"originalTransfer\":{\"documentValue\":25.9}}}}").sentMovementPix;

            Assert.Equal(new[] { 25.9m, 25.9m, 25.9m }, new[] { sent.documentValue, sent.movementVoucher.documentValue, sent.movementVoucher.originalTransfer.documentValue });
        }

        [Fact]
        public void BtgBalanceInTheMillionsKeepsItsCents()
        {
            // A balance above one million must still keep both decimals after conversion to
            // decimal.
            var balance = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.Btg.AccountBalance>("{\"available\":{\"amount\":1234567.89}}");

            Assert.Equal(1234567.89m, (decimal)balance.available.amount);
        }

        [Fact]
        public void MarkaRegistrationUpdateKeepsAFourteenDigitCnpj()
        {
            // After a round trip, the CNPJ must come out as the same 14-digit string.
            var update = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.Marka.atualizaCadastro>("{\"cnpj\":\"11222333000181\"}");

            Assert.Contains("\"cnpj\":\"11222333000181\"", JsonConvert.SerializeObject(update));
        }

        [Fact]
        public void BrinksMateraTokenReadsStandardExpiryKey()
        {
            // The standard expires_in key must be read and written back under that same name with
            // the value 300.
            var token = JsonConvert.DeserializeObject<RalsaZo.Models.Partners.Brinks.BrinksMateraAuthResponse>("{\"access_token\":\"abc\",\"expires_in\":300,\"token_type\":\"Bearer\"}");

            Assert.Contains("\"expires_in\":300", JsonConvert.SerializeObject(token));
        }

        [Fact]
        public void BoaVistaFormattedCpfFitsByItsDigits()
        {
            // The formatted CPF has 14 characters but only 11 digits, so once reduced to digits it
            // fits the limit of 11.
            Assert.Equal("12345678909", RalsaZo.Models.Partners.BoaVista.Utils.formatToIntegerOnly("CPF", "123.456.789-09", 11, true));
        }

        [Fact]
        public void InvoiceItemWithoutCodesTakesTheOrderLineCfop()
        {
            // The order line's item has no codes, so the internal code must become CFOP followed
            // by the line's CFOP, here CFOP5102.
            var item = new RalsaZo.Models.Fiscal.InvoiceItem(new RalsaZo.Models.ZenvoVo.OrderItem { Item = new RalsaZo.Models.Catalog.Item(), TaxCfopCode = "5102" });

            Assert.Equal("CFOP5102", item.InternalCode);
        }

        [Fact]
        public void CnabReturnFilesKeepTheirOwnHeaderAndSlips()
        {
            // Builds a 240-character record of zeros. It places the bank code in the first three
            // positions, the record type at index 7 and the segment at index 13. It also puts an
            // eight-character date from index 127 and four spaces from index 225.
            Func<string, char, char, string> line = (bank, type, segment) =>
            {
                var record = new string('0', 240).ToCharArray();
                bank.CopyTo(0, record, 0, 3);
                record[7] = type;
                record[13] = segment;
                "01012024".CopyTo(0, record, 127, 8);
                "    ".CopyTo(0, record, 225, 4);
                return new string(record);
            };
            // A file is one header record of type 0 followed by the given number of type 3,
            // segment B records, joined by newlines.
            Func<string, int, Stream> file = (bank, slips) => new MemoryStream(Encoding.UTF8.GetBytes(
                string.Join("\n", new[] { line(bank, '0', ' ') }.Concat(Enumerable.Repeat(line(bank, '3', 'B'), slips)))));

            // A second file, with bank 001 and two slips, is parsed after the first. The first
            // file must still report bank 341 and its single slip.
            var first = new RalsaZo.Models.Financial.Cnab.FileReturn(file("341", 1));
            new RalsaZo.Models.Financial.Cnab.FileReturn(file("001", 2));

            Assert.Equal((341, 1), (first.Bank, first.Billets.Count));
        }

        [Fact]
        public void CnabReturnSegmentAKeepsItsRecordTypeAndSegment()
        {
            // A single record holds 341 as bank, 0001 as lot and 3 as record type in its first
            // eight characters. Segment A sits at index 13, a payment date starts at index 93 and
            // the paid amount at index 119.
            var record = new string('0', 240).ToCharArray();
            "34100013".CopyTo(0, record, 0, 8);
            record[13] = 'A';
            "07032024".CopyTo(0, record, 93, 8);
            "000000000015050".CopyTo(0, record, 119, 15);

            // The 15-digit amount field ending in 15050 has two implied decimals, so it reads as
            // 150.50.
            var billet = new RalsaZo.Models.Financial.Cnab.FileReturn(new MemoryStream(Encoding.UTF8.GetBytes(new string(record)))).Billets.Single();

            Assert.Equal((3, "A", 0, 150.5), (billet.Controle.Registro, billet.Servico.Segmento, billet.Servico.Movimento.Tipo, billet.Credito.ValorPagamento));
        }

        [Fact]
        public void BrivatoContractBuildsForClientWithoutAddress()
        {
            // The client has an empty address list, and the contract must still build from this
            // event.
            var financialEvent = new RalsaZo.Models.Financial.FinancialEvent
            {
                EventID = 1,
                OriginID = 7,
                OriginKey = 1234,
                Client = new RalsaZo.Models.Person.Client { Name = "Cliente", ClientAddressList = new List<RalsaZo.Models.Person.ClientAddress>() }
            };

            var contract = new RalsaZo.Models.Partners.Brivato.DefaultingClient(financialEvent);

            // The contract key must be the event's origin key 1234 with a P appended, and exactly
            // one installment must be created.
            Assert.Equal("1234P", contract.OriginKey);
            Assert.Single(contract.Installments);
        }
    }
}
