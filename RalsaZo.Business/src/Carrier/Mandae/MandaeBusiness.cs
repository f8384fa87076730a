/*
 * Registers shipments with Mandaê and exports them as a sheet. OrderShipmentRequestToMandae maps a
 * shipment through ToMandaeItem, posts it as the only item of an add-parcel request, and returns
 * as tracking number the id GetTrackingId built, not a value read from the response. ExportSheet
 * writes the same GetTrackingId value into its tracking column, so the sheet and the API agree
 * whenever the invoice date is set. The partner configuration is read again on every send instead
 * of being kept on the instance.
 */
using NPOI.HSSF.UserModel;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Carrier.Mandae;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Recipient = RalsaZo.Models.Carrier.Loggi.Recipient;

namespace RalsaZo.Business.Carrier.Mandae
{
    /// <summary>
    /// Mandaê: parcels are posted to its order API (Endpoint, token in Password) under a tracking
    /// id the install makes itself, so the label can be printed before Mandaê answers.
    /// </summary>
    public class MandaeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MandaeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The parcel's tracking id: the install id, the invoice issue date (yyMMdd) and the sale
        /// order id, e.g. 42-240105-1234 becomes "422401051234".
        /// </summary>
        public string GetTrackingId(DateTime invoiceIssueDate, int saleOrderId)
        {
            // The yyMMdd date comes from the format string, while ClientId and saleOrderId use
            // their default formatting with no padding or separator between the three parts.
            return string.Format("{0}{1:yyMMdd}{2}", installAttributes.ClientId, invoiceIssueDate, saleOrderId);
        }

        public TrackingCreated OrderShipmentRequestToMandae(SaleOrderShipment orderShipment)
        {
            var result = new TrackingCreated();
            try
            {
                // This is loaded on each call, so configuration changes apply from the next send.
                var configurationSummary = new CarrierConfigurationBusiness(installAttributes, logger).GetCompanyPartnerConfig((int)PartnersEnum.Mandae);
                var item = ToMandaeItem(orderShipment);

                var client = new RestClient(configurationSummary.Endpoint);
                var request = new RestRequest("v2/orders/add-parcel", Method.Post);
                // Password is sent as the whole Authorization value with no scheme prefix, and
                // User goes in the body as customerId.
                request.AddHeader("Authorization", configurationSummary.Password);
                request.AddStringBody(JsonHelper.Serialize(new { customerId = configurationSummary.User, items = new[] { item } }), DataFormat.Json);

                var response = client.Execute(request);
                // Only the HTTP status decides success; the response body is not read. The
                // tracking number is the id this install generated.
                if (response.IsSuccessful)
                {
                    result.TrackingNumber = item.trackingId;
                    result.Success = true;
                }
                else
                {
                    // An HTTP failure leaves Success false and is not logged; only exceptions
                    // reach the logger below.
                    result.Error = response.StatusCode + " " + response.Content;
                }
            }
            catch (Exception exc)
            {
                // The inner exception goes into the log details, and the outer message is returned
                // as Error.
                logger.WriteError(exc, "Erro ao tentar criar pedido na Mandae", string.Format("Pedido: [{0}] - Erro: [{1}]",
                        orderShipment.SaleOrderId, exc.InnerException), MethodBase.GetCurrentMethod());
                result.Error = exc.Message;
                result.Success = false;
            }
            return result;
        }

        private Item ToMandaeItem(SaleOrderShipment orderShipment)
        {
            // When the invoice has no date, DateTime.Now is used, so the id depends on the day of
            // the call and a sheet exported on another day shows a different id. There is one
            // volume per invoice item, with declared value Price × Quantity (2 × 10.5 gives 21.0)
            // and null dimensions when the item has none. The (int) cast on Quantity drops any
            // fraction.
            return new Item
            {
                partnerItemId = orderShipment.SaleOrderId.ToString(),
                trackingId = GetTrackingId(orderShipment.Invoice.Date ?? DateTime.Now, orderShipment.SaleOrderId),
                invoice = new RalsaZo.Models.Carrier.Mandae.Invoice { id = orderShipment.Invoice.Number.ToString(), key = orderShipment.Invoice.Key, type = "NFe" },
                recipient = new Recipient { name = orderShipment.DestinationAddress.ReceiverName, email = orderShipment.DestinationAddress.Email },
                volumes = orderShipment.InvoiceItems.Select(x => new Volume
                {
                    declaredValue = (double)(x.Price * x.Quantity),
                    dimensions = x.Dimensions == null ? null : new Dimensions
                    {
                        height = x.Dimensions.height.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        width = x.Dimensions.width.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        length = x.Dimensions.length.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        weight = x.Dimensions.weight.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    }
                }).ToList(),
                skus = orderShipment.InvoiceItems.Select(x => new Sku { skuId = x.SkuId.ToString(), price = (double)x.Price, quantity = (int)x.Quantity }).ToList(),
                totalValue = (double)orderShipment.Invoice.TotalValue,
                shippingService = "Padrão",
                channel = "ecommerce",
                reference = orderShipment.SaleOrderId.ToString()
            };
        }

        /// <summary>
        /// The shipment sheet: a header row, then one row per shipment, as .xls bytes.
        /// </summary>
        public byte[] ExportSheet(List<SaleOrderShipment> orderShipmentList)
        {
            // The sixteen headers follow the order of the values array below, so both arrays must
            // change together.
            var header = new[] { "Pedido", "Código de rastreio", "Destinatário", "Documento", "E-mail", "Endereço", "Número", "Complemento", "Bairro", "Cidade", "UF", "CEP", "Nota fiscal", "Série", "Chave", "Valor" };
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Mandae");

            var row = sheet.CreateRow(0);
            for (var i = 0; i < header.Length; i++)
                row.CreateCell(i).SetCellValue(header[i]);

            var rowIndex = 1;
            foreach (var orderShipment in orderShipmentList)
            {
                var address = orderShipment.DestinationAddress;
                // The tracking id is built exactly as ToMandaeItem builds it, including the
                // DateTime.Now fallback. TotalValue uses the invariant culture, so 150.5 is
                // written as "150.5".
                var values = new[] { orderShipment.SaleOrderId.ToString(), GetTrackingId(orderShipment.Invoice.Date ?? DateTime.Now, orderShipment.SaleOrderId),
                    address.ReceiverName, address.ReceiverDocument, address.Email, address.Street, address.Number, address.Complement, address.Neighborhood,
                    address.City, address.State, address.PostalCode, orderShipment.Invoice.Number.ToString(), orderShipment.Invoice.Serie, orderShipment.Invoice.Key,
                    orderShipment.Invoice.TotalValue.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                // The header row variable is reused for each data row, which starts at index 1.
                row = sheet.CreateRow(rowIndex++);
                for (var i = 0; i < values.Length; i++)
                    row.CreateCell(i).SetCellValue(values[i] ?? string.Empty);
            }

            using (MemoryStream exportStream = new MemoryStream())
            {
                workbook.Write(exportStream);
                return exportStream.ToArray();
            }
        }
    }
}
