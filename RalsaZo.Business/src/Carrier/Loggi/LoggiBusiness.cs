/*
 * Sends shipments to Loggi and reads their status back, by two routes. On the Loggi Nacional
 * route, ExportSheet and ToLoggiOrder build a one-row .xls sheet that SendOrderToFTP uploads over
 * SFTP, and BuscaEventosNacional reads the REST packages resource. On the order API route,
 * CreateOrder and GetOrderStatus post GraphQL documents through SendGraphQL. The constructor loads
 * the Loggi partner configuration once, and every SFTP, REST and GraphQL call takes its host and
 * credentials from it. The two create methods catch exceptions into a TrackingCreated, while the
 * two status readers let request failures escape and record the result through CarrierDataAccess.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RalsaZo.DataAccess.Carrier;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Carrier.Loggi;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using Renci.SshNet;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Carrier.Loggi
{
    /// <summary>
    /// Loggi has two services: "Loggi Nacional", fed by a sheet uploaded to its SFTP (Endpoint,
    /// User, Password) and tracked through its REST API, and the order API (AlternativeEndpoint,
    /// GraphQL, authenticated by AlternativeUser e-mail and AlternativePassword API key).
    /// </summary>
    public class LoggiBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Shared by the SFTP upload, the Nacional REST call and SendGraphQL: Endpoint, User and
        /// Password serve Nacional, and the Alternative* values serve GraphQL.
        /// </summary>
        private readonly ConfigurationSummary configurationSummary;

        public LoggiBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // This is read once per instance, so a configuration change reaches only instances
            // created after it.
            configurationSummary = new CarrierConfigurationBusiness(installAttributes, logger).GetCompanyPartnerConfig((int)PartnersEnum.Loggi);
        }

        /// <summary>
        /// Uploads a one-order sheet named after the sale order id; the order id is the tracking
        /// number on success. Failures are logged and leave Success false.
        /// </summary>
        public TrackingCreated SendOrderToFTP(SaleOrderShipment orderShipment)
        {
            var result = new TrackingCreated();
            try
            {
                // The remote name is the sale order id alone; for example, order 1234 is uploaded
                // as "1234.xls" into the login directory.
                var filename = string.Format("{0}.xls", orderShipment.SaleOrderId);
                // The port is fixed at 22, and Endpoint is used as the SFTP host name.
                using (SftpClient cli = new SftpClient(configurationSummary.Endpoint, 22, configurationSummary.User, configurationSummary.Password))
                {
                    try
                    {
                        // The whole sheet is built in memory before upload; a failure in
                        // ExportSheet or the upload reaches the finally and then the outer catch.
                        cli.Connect();
                        using (MemoryStream mem = new MemoryStream(ExportSheet(new List<SaleOrderShipment> { orderShipment })))
                            cli.UploadFile(mem, filename);
                    }
                    finally
                    {
                        // Disconnect runs even when the upload throws, so the connection is closed
                        // before the error is logged.
                        cli.Disconnect();
                    }
                }
                // This line is reached only when the upload returned without an exception. The
                // tracking number equals the sheet's TrackingKey column, so later lookups use the
                // sale order id.
                result.TrackingNumber = orderShipment.SaleOrderId.ToString();
                result.Success = true;
            }
            catch (Exception exc)
            {
                // Only the inner exception goes into the details, so an exception without one logs
                // an empty value there; the outer message goes into result.Error.
                logger.WriteError(exc, "Erro ao tentar criar pedido na Loggi Nacional", string.Format("Pedido: [{0}] - Erro: [{1}]",
                        orderShipment.SaleOrderId, exc.InnerException), MethodBase.GetCurrentMethod());
                result.Error = exc.Message;
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// The Loggi Nacional sheet: a header row of the LoggiOrder columns, then one row per
        /// shipment, returned as .xls bytes.
        /// </summary>
        public byte[] ExportSheet(List<SaleOrderShipment> orderShipmentList)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Loggi");
            // The header and the data rows index the same property array, so cell i of every row
            // belongs to header cell i.
            var columns = typeof(LoggiOrder).GetProperties();

            var header = sheet.CreateRow(0);
            for (var i = 0; i < columns.Length; i++)
                header.CreateCell(i).SetCellValue(columns[i].Name);

            var rowIndex = 1;
            foreach (var orderShipment in orderShipmentList)
            {
                var order = ToLoggiOrder(orderShipment);
                var row = sheet.CreateRow(rowIndex++);
                for (var i = 0; i < columns.Length; i++)
                    row.CreateCell(i).SetCellValue((string)columns[i].GetValue(order) ?? string.Empty);
            }

            using (MemoryStream exportStream = new MemoryStream())
            {
                workbook.Write(exportStream);
                // ToArray returns everything HSSF wrote, which is the complete .xls file.
                return exportStream.ToArray();
            }
        }

        private LoggiOrder ToLoggiOrder(SaleOrderShipment orderShipment)
        {
            // BarCode and Nf_Key both carry the invoice key, and each shipment is declared as
            // volume 1 of 1. The invariant culture writes 150.5 as "150.5". A null Invoice or
            // DestinationAddress throws here, and SendOrderToFTP catches it.
            return new LoggiOrder
            {
                TrackingKey = orderShipment.SaleOrderId.ToString(),
                BarCode = orderShipment.Invoice.Key,
                Recipient_Name = orderShipment.DestinationAddress.ReceiverName,
                Recipient_Email = orderShipment.DestinationAddress.Email,
                Recipient_Cpf_Cnpj = orderShipment.DestinationAddress.ReceiverDocument,
                Recipient_Inscricao_Estadual = orderShipment.DestinationAddress.Ie,
                Address_Street = orderShipment.DestinationAddress.Street,
                Address_Number = orderShipment.DestinationAddress.Number,
                Address_Complement = orderShipment.DestinationAddress.Complement,
                Vicinity = orderShipment.DestinationAddress.Neighborhood,
                City = orderShipment.DestinationAddress.City,
                State = orderShipment.DestinationAddress.State,
                Zip_Code = orderShipment.DestinationAddress.PostalCode,
                Nf_Key = orderShipment.Invoice.Key,
                Nf_Series = orderShipment.Invoice.Serie,
                Nf_Number = orderShipment.Invoice.Number.ToString(),
                Nf_Volume_Number = "1",
                Nf_Total_Volumes = "1",
                Nf_Total_Value = orderShipment.Invoice.TotalValue.ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Creates the order through the order API; its tracking key is the tracking number.
        /// </summary>
        public TrackingCreated CreateOrder(SaleOrderShipment orderShipment)
        {
            var result = new TrackingCreated();
            try
            {
                // Every order goes to the first shop the account lists. With no shops, the chain
                // yields 0 and the mutation is still sent with shopId 0.
                var shops = SendGraphQL<ShopsResponse>("query { allShops { edges { node { name pickupInstructions pk } } } }");
                var shopId = shops?.Data?.AllShops?.Edges?.FirstOrDefault()?.Node?.Pk ?? 0;

                var address = orderShipment.DestinationAddress;
                // The text values are embedded through JsonHelper.Serialize instead of raw
                // concatenation. Coordinates are sent as 0,0. The pickup address is the
                // destination formatted like "Rua A, 10 - Centro, Recife - PE, 50000000", the
                // package address is only "Rua A, 10", and a null phone or complement becomes "".
                var query = "mutation { createOrder(input: { shopId: " + shopId
                    + ", pickups: [{ address: { lat: 0, lng: 0, address: " + JsonHelper.Serialize(address.Street + ", " + address.Number + " - " + address.Neighborhood + ", " + address.City + " - " + address.State + ", " + address.PostalCode) + " } }]"
                    + ", packages: [{ pickupIndex: 0, recipient: { name: " + JsonHelper.Serialize(address.ReceiverName) + ", phone: " + JsonHelper.Serialize(address.Phone ?? string.Empty) + " }"
                    + ", address: { lat: 0, lng: 0, address: " + JsonHelper.Serialize(address.Street + ", " + address.Number) + ", complement: " + JsonHelper.Serialize(address.Complement ?? string.Empty) + " } }] })"
                    + " { success shop { pk name } orders { pk trackingKey packages { pk status } } errors { field message } } }";

                var response = SendGraphQL<OrderResponse>(query);
                var createOrder = response?.data?.createOrder;
                // Success needs all three: a createOrder payload, success true, and at least one
                // order. The first order's trackingKey becomes the tracking number.
                if (createOrder != null && createOrder.success && createOrder.orders?.Count > 0)
                {
                    result.TrackingNumber = createOrder.orders.First().trackingKey;
                    result.Success = true;
                }
                else
                {
                    // Success keeps its default false, and this branch does not log. Error holds
                    // the serialized GraphQL errors, or a fixed message when the payload or its
                    // errors are missing.
                    result.Error = createOrder?.errors != null ? JsonHelper.Serialize(createOrder.errors) : "Resposta inválida da Loggi";
                }
            }
            catch (Exception exc)
            {
                logger.WriteError(exc, "Erro ao tentar criar pedido na Loggi", string.Format("Pedido: [{0}] - Erro: [{1}]",
                        orderShipment.SaleOrderId, exc.InnerException), MethodBase.GetCurrentMethod());
                result.Error = exc.Message;
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// Reads the Loggi Nacional events of the order's tracking code and records the last one.
        /// </summary>
        public void BuscaEventosNacional(int saleOrderId)
        {
            var carrierDataAccess = new CarrierDataAccess(installAttributes, logger);
            var trackingInfo = carrierDataAccess.GetTrackingInfo(saleOrderId);
            // With no tracking row or an empty code, Loggi is not called and nothing is recorded.
            if (trackingInfo == null || string.IsNullOrEmpty(trackingInfo.TrackingCode))
                return;

            var client = new RestClient(configurationSummary.Endpoint);
            var request = new RestRequest("packages/" + trackingInfo.TrackingCode, Method.Get);
            // Nacional tracking authenticates with the same User and Password as the SFTP upload,
            // in the form "ApiKey user:password".
            request.AddHeader("Authorization", "ApiKey " + configurationSummary.User + ":" + configurationSummary.Password);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
                throw new InvalidOperationException("Loggi Nacional: " + response.StatusCode + " " + response.Content);

            var nacional = JsonHelper.Deserialize<NacionalResponse>(response.Content);
            // Only the last element of events is used; an empty list or an event without a status
            // records nothing.
            var last = nacional?.events?.LastOrDefault();
            if (last?.status == null)
                return;

            // Category "finished" maps to Delivery and any other category to InTransit. The
            // occurrence is stamped with the local time of this call, not the event's time.
            carrierDataAccess.CarrierSaveTrackingOccurrence(trackingInfo.TrackingInfoId,
                last.status.category == "finished" ? OccurrenceEventEnum.Delivery : OccurrenceEventEnum.InTransit, DateTime.Now);
        }

        /// <summary>
        /// Reads the order API status of the order's tracking key and records it.
        /// </summary>
        public void GetOrderStatus(int saleOrderId)
        {
            var carrierDataAccess = new CarrierDataAccess(installAttributes, logger);
            var trackingInfo = carrierDataAccess.GetTrackingInfo(saleOrderId);
            if (trackingInfo == null || string.IsNullOrEmpty(trackingInfo.TrackingCode))
                return;

            // The stored tracking code is used as the order API trackingKey, and only the first
            // order returned is read.
            var response = SendGraphQL<StatusResponse>("query { retrieveOrdersWithTrackingKey(trackingKey: " + JsonHelper.Serialize(trackingInfo.TrackingCode) + ") { status statusDisplay originalEta } }");
            var order = response?.data?.retrieveOrdersWithTrackingKey?.FirstOrDefault();
            if (order == null)
                return;

            // Status "finished" maps to Delivery and every other status to InTransit, stamped with
            // the current local time.
            carrierDataAccess.CarrierSaveTrackingOccurrence(trackingInfo.TrackingInfoId,
                order.status == "finished" ? OccurrenceEventEnum.Delivery : OccurrenceEventEnum.InTransit, DateTime.Now);
        }

        /// <summary>
        /// Each GraphQL call is a POST to the root of AlternativeEndpoint. The body is an object
        /// whose "query" member holds the document, authenticated as "ApiKey e-mail:key". A
        /// non-success HTTP status throws with the status and body, and a success body is
        /// deserialized into T, so GraphQL errors in a 200 response reach the caller inside T.
        /// </summary>
        private T SendGraphQL<T>(string query)
        {
            var client = new RestClient(configurationSummary.AlternativeEndpoint);
            var request = new RestRequest(string.Empty, Method.Post);
            request.AddHeader("Authorization", "ApiKey " + configurationSummary.AlternativeUser + ":" + configurationSummary.AlternativePassword);
            request.AddStringBody(JsonHelper.Serialize(new { query }), DataFormat.Json);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
                throw new InvalidOperationException("Loggi: " + response.StatusCode + " " + response.Content);
            return JsonHelper.Deserialize<T>(response.Content);
        }
    }
}
