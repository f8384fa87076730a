/*
 * Creates a shipment with a carrier for a queued sale order. ProcessUserQueue downloads the
 * request JSON from the queue entry and reads the sale order id from it. ValidateCarrierExistence
 * then finds the order's first invoice that is neither canceled nor denied and matches the invoice
 * carrier's CNPJ/CPF against the configured carrier partners. On a match, BuildOrderShipment maps
 * the invoice and order into a SaleOrderShipment, which goes to the partner class chosen by
 * PartnerId. ProcessShipmentCreated stores tracking data and fills the queue response, and
 * DeliveryOrder writes off stock once the carrier reports success. The remaining methods read
 * tracking data, start per-carrier event polling and look up configs by carrier name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using RalsaZo.Business.Carrier.Correios;
using RalsaZo.Business.Carrier.FlashCourier;
using RalsaZo.Business.Carrier.Loggi;
using RalsaZo.Business.Carrier.Mandae;
using RalsaZo.Business.Carrier.TotalExpress;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Sale;
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess.Carrier;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using Newtonsoft.Json;
using Invoice = RalsaZo.Models.Fiscal.Invoice;
using InvoiceItem = RalsaZo.Models.Carrier.InvoiceItem;

namespace RalsaZo.Business.Carrier
{
    /// <summary>
    /// Every method creates its own collaborators from installAttributes and logger, so an instance
    /// holds no other state between calls.
    /// </summary>
    public class CarrierBusiness
    {
        /// <summary>
        /// Passed unchanged into every business and data-access object this class creates.
        /// </summary>
        public readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CarrierBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the freshly constructed response untouched when no carrier config matches, or
        /// when a matched partner takes no action (Flash Courier without its alternative service).
        /// Exceptions raised while handling a carrier's result are rethrown as a new Exception that
        /// wraps the caught exception's InnerException.
        /// </summary>
        public QueueProcessResponse ProcessUserQueue(UserQueue userQueue, System.Threading.CancellationTokenSource cancellationToken)
        {
            var methodBase = MethodBase.GetCurrentMethod();

            logger.WriteMessage("Processar fila de integração com transportadora", $"UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}",
                methodBase);

            var jsonBackgroundProcessRequest = string.Empty;
            // Download or network errors are not caught here and propagate to the queue caller.
            using (var wc = new WebClient())
                jsonBackgroundProcessRequest = wc.DownloadString(userQueue.RequestJsonUrl);

            // The payload is wrapped twice: this outer request carries a second JSON string,
            // BackgroundProcessRequestJson, that holds the source data.
            var backgroundProcessRequest = JsonHelper.Deserialize<QueueBackgroundProcessRequest>(jsonBackgroundProcessRequest);

            if (backgroundProcessRequest == null)
                throw new InvalidOperationException("Deserialize RequestJsonUrl resultou em QueueBackgroundProcessRequest=null [" + jsonBackgroundProcessRequest + "]");

            // The source data is stored on the userQueue object itself, so ProcessShipmentCreated
            // and DeliveryOrder read SourceId and UserQueueID from the same instance.
            userQueue.SourceData = JsonHelper.Deserialize<UserQueueSourceData>(backgroundProcessRequest.BackgroundProcessRequestJson);
            if (userQueue.SourceData == null)
                throw new InvalidOperationException("Deserialize BackgroundProcessRequestJson resultou em B2cQueueRequest=null [" + backgroundProcessRequest.BackgroundProcessRequestJson + "]");

            var queueProcessResponse = new QueueProcessResponse();

            var trackingCreated = new TrackingCreated();

            var saleOrderBusiness = new Sale.SaleOrderBusiness(installAttributes, logger);
            // saleOrder may be null; BuildOrderShipment then takes the order id from the invoice's
            // OriginKey and leaves the item list unfilled.
            Models.Sale.SaleOrder saleOrder = saleOrderBusiness.Get(userQueue.SourceData.SourceId);
            var carrierValidation = ValidateCarrierExistence(userQueue.SourceData.SourceId);

            // A non-null CarrierConfig implies Invoice is set, because ValidateCarrierExistence
            // assigns both in the same block, so BuildOrderShipment always receives an invoice
            // here.
            var orderShipment = carrierValidation.CarrierConfig != null
                ? BuildOrderShipment(saleOrder, carrierValidation.Invoice)
                : null;

            if (carrierValidation.CarrierConfig != null)
            {
                // A PartnerId matching none of these branches leaves trackingCreated as
                // constructed, so the stock write-off below depends on that object's default
                // Success.
                if (carrierValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.Mandae)
                {
                    CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
                    var companyConfiguration = companyConfigurationBusiness.Get(1);

                    var mandaeInstallAttributes = companyConfiguration;
                    // With several invoice issuers, the issuer is chosen by comparing CNPJs
                    // reduced to digits, e.g. "12.345.678/0001-90" and "12345678000190" both
                    // become "12345678000190". If none matches, FirstOrDefault yields null and
                    // reading InstallID below throws NullReferenceException.
                    if (companyConfiguration.MultipleInvoiceIssuerList?.Count > 0)
                    {
                        var invoiceIssuerCnpj = Regex.Replace(carrierValidation.Invoice.Company.Cnpj, @"[^\d]", string.Empty);

                        mandaeInstallAttributes = companyConfiguration.MultipleInvoiceIssuerList
                            .FirstOrDefault(x => Regex.Replace(x.Cnpj, @"[^\d]", string.Empty) == invoiceIssuerCnpj);
                    }
                    
                    // The Mandae call runs under install attributes built from the selected
                    // issuer's InstallID rather than the current installAttributes.
                    trackingCreated = new MandaeBusiness(
                        InstallAttributes.CreateFake(mandaeInstallAttributes.InstallID, ""),
                        logger).OrderShipmentRequestToMandae(orderShipment);

                    // Only the post-processing is inside the try; an exception from the carrier
                    // call itself propagates unwrapped.
                    try
                    {
                        ProcessShipmentCreated(trackingCreated, ref queueProcessResponse, userQueue, orderShipment, PartnersEnum.Mandae);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Erro durante processamento do retorno do serviço Mandae - Tracking Code: " + trackingCreated.TrackingNumber, e.InnerException);
                    }
                }
                else if (carrierValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.Loggi)
                {
                    //A Loggi atualmente possui serviços seperados para regiões distintas(RJ/ SP) / (NO/NE/CO)
                    ConfigurationSummary conf = new CarrierConfigurationBusiness(installAttributes, logger).GetCompanyPartnerConfig((int)PartnersEnum.Loggi);

                    // GetCompanyPartnerConfig returns null when no Loggi configuration is stored,
                    // and reading AlternativeService then throws. false sends the order by FTP;
                    // true uses CreateOrder.
                    var loggiBusiness = new LoggiBusiness(installAttributes, logger);
                    if (!conf.AlternativeService)
                    {
                        trackingCreated = loggiBusiness.SendOrderToFTP(orderShipment);
                    }
                    else
                    {
                        trackingCreated = loggiBusiness.CreateOrder(orderShipment);
                    }
                    try
                    {
                        ProcessShipmentCreated(trackingCreated, ref queueProcessResponse, userQueue, orderShipment, PartnersEnum.Loggi);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Erro durante processamento do retorno do serviço Mandae - Tracking Code: " + trackingCreated.TrackingNumber, e.InnerException);
                    }
                }
                else if (carrierValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.Correios)
                {
                    CorreiosBusiness correiosBusiness = new CorreiosBusiness(installAttributes, logger);
                    CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes, logger);
                    // No carrier call is made in this branch; it relies on a TrackingInfo row
                    // already saved for the order and uses its code to build the PLP.
                    TrackingInfo trackingInfo = carrierDataAccess.GetTrackingInfo(orderShipment.SaleOrderId);

                    // The upload happens before any field of trackingCreated is set, so the stored
                    // JSON is the freshly constructed object. The returned location becomes
                    // ResponseUrl in every Correios outcome.
                    var serializedResponse = RalsaZo.Utils.AmazonHelper.UploadText(
                        AmazonHelper.S3Places.TrackingsNotifications,
                        installAttributes.ClientId,
                        userQueue.UserQueueID.ToString(),
                        JsonConvert.SerializeObject(trackingCreated),
                        null);

                    if (trackingInfo != null && !string.IsNullOrEmpty(trackingInfo.TrackingCode))
                    {
                        // A non-empty return value is treated as the PLP number and counts as
                        // success; null or empty means failure, with details left to the error
                        // logs.
                        var responsePLP = correiosBusiness.CreatePLP(orderShipment.SaleOrderId, trackingInfo.TrackingCode);

                        if (!string.IsNullOrEmpty(responsePLP))
                        {
                            trackingCreated.Success = true;
                            queueProcessResponse.IsSuccess = true;
                            queueProcessResponse.ResponseUrl = serializedResponse;
                            queueProcessResponse.ResponseMessage = $"PLP gerada. Número da PLP: [{responsePLP}] -  Pedido: [{orderShipment.SaleOrderId}]";
                        }
                        else
                        {
                            queueProcessResponse.IsSuccess = false;
                            queueProcessResponse.ResponseUrl = serializedResponse;
                            queueProcessResponse.ResponseMessage = $"A PLP não pôde ser gerada. Verificar logs de erro - Pedido: [{orderShipment.SaleOrderId}]";
                        }
                    }
                    else
                    {
                        // Logs with a null exception because this is a data condition, not a
                        // caught error.
                        logger.WriteError(null, "Não foi identificada etiqueta para o pedido", $"Pedido: [{orderShipment.SaleOrderId}]", MethodBase.GetCurrentMethod());

                        // Success stays false because the PLP failed, so stock is not written
                        // off below when the Correios branch runs without a label.
                        trackingCreated.Success = false;
                        queueProcessResponse.IsSuccess = false;
                        queueProcessResponse.ResponseUrl = serializedResponse;
                        queueProcessResponse.ResponseMessage = $"A PLP não pôde ser gerada. Não foi identificada etiqueta para o pedido - Pedido: [{orderShipment.SaleOrderId}]";
                    }
                }
                else if (carrierValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.TotalExpress)
                {
                    var totalExpressBusiness = new TotalExpressBusiness(installAttributes, logger);
                    trackingCreated = totalExpressBusiness.RegisterCollect(orderShipment);
                    try
                    {
                        ProcessShipmentCreated(trackingCreated, ref queueProcessResponse, userQueue, orderShipment, PartnersEnum.TotalExpress);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Erro durante processamento do retorno do serviço Total Express - Tracking Code: " + trackingCreated.TrackingNumber, e.InnerException);
                    }
                }
                else if (carrierValidation.CarrierConfig?.PartnerId == (int)PartnersEnum.FlashCourier)
                {
                    // Only the FTP service is handled. When configurationSummary is null or
                    // AlternativeService is false, nothing is sent, no tracking is saved and the
                    // response stays empty.
                    var flashCourierBusiness = new FlashCourierBusiness(installAttributes, logger);
                    //A Flash atualmente possui serviços API/ FTP(utilizado para transportadoras locais e em futuro próximo se unificará)
                    if (flashCourierBusiness.configurationSummary?.AlternativeService ?? false)
                    {
                        trackingCreated = flashCourierBusiness.SendOrderToFTP(orderShipment);
                        try
                        {
                            ProcessShipmentCreated(trackingCreated, ref queueProcessResponse, userQueue, orderShipment, PartnersEnum.FlashCourier);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Erro durante processamento do retorno do serviço FlashCourier - Tracking Code: " + trackingCreated.TrackingNumber, e.InnerException);
                        }
                    }
                }
                // Stock is written off only on carrier success; for Correios, the flag is set only
                // when the PLP is generated.
                if (trackingCreated.Success)
                {
                    // The invoice found during validation is passed on, so the delivery records
                    // its number, series and issue date.
                    DeliveryOrder(userQueue.SourceData.SourceId, carrierValidation.Invoice);
                }
            }
            else
            {
                // Reached when the order has no valid invoice, the invoice has no usable carrier
                // data, or the carrier's CNPJ/CPF matches no carrier config.
                logger.WriteMessage("Configuração de parceiro/transportadora não identificado", null, MethodBase.GetCurrentMethod());
            }

            return queueProcessResponse;
        }

        /// <summary>
        /// Requires a non-null invoice with InvoiceCarrier, DeliveryAddress, BillingAddress and
        /// PersonInvoice set; saleOrder is optional and only adds the B2C id, the fallback email
        /// and the items.
        /// </summary>
        public SaleOrderShipment BuildOrderShipment(SaleOrder saleOrder, Invoice invoice)
        {
            var orderShipment = new SaleOrderShipment();

            // Without a sale order, the invoice's OriginKey stands in as the order id used for
            // tracking, PLP and log messages.
            orderShipment.SaleOrderId = saleOrder?.SaleOrderID ?? invoice.OriginKey;
            orderShipment.B2cSaleOrderID = saleOrder?.B2cSaleOrder?.B2cSaleOrderID;
            orderShipment.Carrier = invoice.InvoiceCarrier.Name;

            // InvoiceNumber is nullable and read with .Value, so an invoice without a number
            // throws InvalidOperationException here.
            orderShipment.Invoice.Number = invoice.InvoiceNumber.Value;
            orderShipment.Invoice.Key = invoice.Danfe;
            orderShipment.Invoice.Serie = invoice.InvoiceSerie;
            orderShipment.Invoice.TotalValue = invoice.Total;
            orderShipment.Invoice.TotalProductsValue = invoice.ProductTotal;
            orderShipment.Invoice.Date = invoice.IssueDate;

            orderShipment.DestinationAddress.Street = invoice.DeliveryAddress.Address;
            orderShipment.DestinationAddress.Number = invoice.DeliveryAddress.Number;
            orderShipment.DestinationAddress.Complement = invoice.DeliveryAddress.Complement;
            // Example: a stored Zipcode of "1234567" becomes "01234567". Any other length,
            // including 6 digits, is passed through unchanged, and a null Zipcode throws.
            orderShipment.DestinationAddress.PostalCode = invoice.DeliveryAddress.Zipcode.Length == 7 ?
                invoice.DeliveryAddress.Zipcode.Insert(0, "0") : // Adicionado 0 caso o zipcode tenha vindo do invoice abaixo do esperado pelo padrão dos correios (8)
                invoice.DeliveryAddress.Zipcode;                 // necessário para emissão de etiqueta e cte correios
            orderShipment.DestinationAddress.City = invoice.DeliveryAddress.City;
            orderShipment.DestinationAddress.State = invoice.DeliveryAddress.State;
            // Country comes from the billing address, while all other address fields come from the
            // delivery address.
            orderShipment.DestinationAddress.Country = invoice.BillingAddress.Country;
            orderShipment.DestinationAddress.Neighborhood = invoice.DeliveryAddress.District;
            // The invoice person's email wins; the sale order client's email is used only when it
            // is null or empty.
            orderShipment.DestinationAddress.Email = !string.IsNullOrEmpty(invoice.PersonInvoice.Email)
                ? invoice.PersonInvoice.Email
                : saleOrder?.Client?.Email;
            orderShipment.DestinationAddress.ReceiverName = invoice.PersonInvoice.Name;
            // An empty CPF marks the receiver as a company. The same test feeds both
            // ReceiverDocument (CNPJ instead of CPF) and IsCompany, so the two stay consistent.
            orderShipment.DestinationAddress.ReceiverDocument = string.IsNullOrEmpty(invoice.PersonInvoice.Cpf)
                ? invoice.PersonInvoice.Cnpj
                : invoice.PersonInvoice.Cpf;
            orderShipment.DestinationAddress.PhoneNumber = invoice.PersonInvoice.Phone;
            orderShipment.DestinationAddress.IsCompany = string.IsNullOrEmpty(invoice.PersonInvoice.Cpf);

            if (orderShipment.DestinationAddress.IsCompany)
            {
                //Dados utilizados nos serviços da Mandae
                orderShipment.DestinationAddress.Ie = invoice.PersonInvoice.Ie;
                orderShipment.DestinationAddress.OfficialName = invoice.PersonInvoice.OfficialName;
            }

            // Items come only from the sale order, not from the invoice lines; the ?. checks skip
            // the loop when the order or its item list is missing.
            if (saleOrder?.Items?.Count > 0)
            {
                foreach (var item in saleOrder?.Items)
                {
                    orderShipment.InvoiceItems.Add(new InvoiceItem()
                    {
                        SkuId = item.ItemID,
                        Quantity = item.Amount,
                        Price = item.Value,
                        Dimensions = new ItemDimensions
                        {
                            height = item.Item.Heigth,
                            length = item.Item.Length,
                            weight = item.Item.GrossWeith,
                            width = item.Item.Width
                        }
                    });
                }
            }
            return orderShipment;
        }

        /// <summary>
        /// Returns an empty CarrierValidation (no Invoice, no config) unless a valid invoice with a
        /// non-empty carrier name and document exists. The carrier document is compared to config
        /// CNPJs as exact strings with no digit normalization, so "12.345.678/0001-90" does not
        /// match "12345678000190".
        /// </summary>
        public CarrierValidation ValidateCarrierExistence(int saleOrderId)
        {
            var validationResult = new CarrierValidation();

            //Captura as configurações existentes de cada transportadora presente na enumeração Partners, caso existentes na base de configurações
            var carrierConfigBusiness = new CarrierConfigurationBusiness(installAttributes, logger);
            // Only partner configs flagged IsCarrier take part in matching; this list is loaded
            // even when no invoice is found.
            var carriersConfiguration = carrierConfigBusiness.GetPartnersConfiguration().Where(x => x.IsCarrier).ToList();

            var invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
            // Uses the first summary in list order that is neither canceled nor denied, so the
            // latest valid invoice is not necessarily chosen.
            var invoiceIssueSummary = invoiceIssuerBusiness
                                        .GetInvoiceIssueSummaryList(InvoiceSourceEnum.SaleOrder, saleOrderId)
                                        .FirstOrDefault(x => !x.Canceled && !x.Denied);

            if (invoiceIssueSummary == null)
                return validationResult;

            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            var invoice = invoiceBusiness.Get(invoiceIssueSummary.InvoiceID);

            if (invoice.InvoiceCarrier != null
                && !string.IsNullOrEmpty(invoice.InvoiceCarrier.Name)
                && !string.IsNullOrEmpty(invoice.InvoiceCarrier.CnpjCpf)
                && invoice.InvoiceCarrier.CnpjCpf != "00000000000")
            {
                // Both lines use the same string equality, so ExistentCarrier is true exactly when
                // CarrierConfig is found. If several configs share the CNPJ, the first one wins.
                validationResult.ExistentCarrier = carriersConfiguration.Select(x => x.CNPJ).Contains(invoice.InvoiceCarrier.CnpjCpf);
                validationResult.CarrierConfig = carriersConfiguration.Where(x => x.CNPJ == invoice?.InvoiceCarrier.CnpjCpf).FirstOrDefault();
                validationResult.Invoice = invoice;
            }

            return validationResult;
        }

        /// <summary>
        /// The order of steps matters: the tracking record is saved, read back for its id, given a
        /// CreateOrder occurrence, and then copied to the sale order. On failure nothing is
        /// persisted; only the result JSON is uploaded and the response is marked unsuccessful.
        /// </summary>
        public void ProcessShipmentCreated(TrackingCreated trackingCreated, ref QueueProcessResponse queueProcessResponse, UserQueue userQueue,
                                SaleOrderShipment saleOrderShipment, PartnersEnum partner)
        {
            if (trackingCreated.Success)
            {
                // A single timestamp is shared by the tracking record and its first occurrence.
                DateTime trackingInfoCreated = DateTime.Now;
                CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes, logger);
                carrierDataAccess.CarrierSaveTrackingInfo(saleOrderShipment.SaleOrderId, trackingCreated.TrackingNumber, trackingInfoCreated, partner);
                // The save does not return the new record's id, so it is read back by order id to
                // get TrackingInfoId for the occurrence. If this read returns null, the next line
                // throws after the tracking row is already saved.
                TrackingInfo trackingInfo = carrierDataAccess.GetTrackingInfo(saleOrderShipment.SaleOrderId);
                carrierDataAccess.CarrierSaveTrackingOccurrence(trackingInfo.TrackingInfoId, OccurrenceEventEnum.CreateOrder, trackingInfoCreated);
                SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
                saleOrderBusiness.UpdateTrackingCode(saleOrderShipment.SaleOrderId, trackingCreated.TrackingNumber);
                trackingCreated.OperationResume = $"Encomenda criada com sucesso para o pedido: [{saleOrderShipment.SaleOrderId}]. ";
                // An empty tracking number still counts as success; the summary then says the
                // pickup is identified by the order number.
                if (string.IsNullOrEmpty(trackingCreated.TrackingNumber))
                {
                    trackingCreated.OperationResume += "Código de rastreio indefinido para o serviço. " +
                        "A coleta é identificada pelo número do pedido.";
                }
                else
                {
                    trackingCreated.OperationResume += "Código de rastreio: [" + trackingCreated.TrackingNumber + "]";
                }

                // The upload runs after OperationResume is set, so the stored JSON includes the
                // summary text that is also returned as ResponseMessage.
                var serializedResponse = AmazonHelper.UploadText(
                   AmazonHelper.S3Places.TrackingsNotifications,
                   installAttributes.ClientId,
                   userQueue.UserQueueID.ToString(),
                   JsonConvert.SerializeObject(trackingCreated),
                   null);

                queueProcessResponse.IsSuccess = true;
                queueProcessResponse.ResponseUrl = serializedResponse;
                queueProcessResponse.ResponseMessage = trackingCreated.OperationResume;
            }
            else
            {
                // trackingCreated.Error is embedded as is; a null Error produces empty brackets.
                trackingCreated.OperationResume = $"Falha durante envio/criação de encomenda junto à transportadora. Pedido [{saleOrderShipment.SaleOrderId}]" +
                    $" - Error: [{trackingCreated.Error}]";

                var serializedResponse = AmazonHelper.UploadText(
                   AmazonHelper.S3Places.TrackingsNotifications,
                   installAttributes.ClientId,
                   userQueue.UserQueueID.ToString(),
                   JsonConvert.SerializeObject(trackingCreated),
                   null);

                queueProcessResponse.IsSuccess = false;
                queueProcessResponse.ResponseUrl = serializedResponse;
                queueProcessResponse.ResponseMessage = trackingCreated.OperationResume;
            }
        }

        /// <summary>
        /// The name is lowercased before matching, so "Total Express" and "TOTAL EXPRESS" both
        /// match, but "flash_courier" needs the underscore. An unknown name leaves partnerId at 0
        /// and returns a config with PartnerId 0 if one exists, otherwise null; a null name throws.
        /// </summary>
        public CarrierGlobalConfig GetCarrierConfigByName(string carrierName)
        {
            CarrierConfigurationBusiness carrierConfigurationBusiness = new CarrierConfigurationBusiness(installAttributes, logger);
            var carriersConfiguration = carrierConfigurationBusiness.GetPartnersConfiguration().Where(x => x.IsCarrier).ToList();

            var partnerId = 0;
            switch (carrierName.ToLower())
            {
                case "mandae":
                    partnerId = (int)PartnersEnum.Mandae;
                    break;
                case "total express":
                    partnerId = ((int)PartnersEnum.TotalExpress);
                    break;
                case "loggi":
                    partnerId = ((int)PartnersEnum.Loggi);
                    break;
                case "correios":
                    partnerId = ((int)PartnersEnum.Correios);
                    break;
                case "flash_courier":
                    partnerId = ((int)PartnersEnum.FlashCourier);
                    break;
                default:
                    break;
            }

            return carriersConfiguration.Where(x => x.PartnerId == partnerId).FirstOrDefault();
        }

        /// <summary>
        /// Never returns null: with no record, a new TrackingInfo with code "Inexistente" is
        /// returned, and an empty code on a found record is replaced the same way. Occurrences must
        /// be non-null whenever a record is found.
        /// </summary>
        public TrackingInfo GetTrackingInfoAndHistory(int saleOrderId)
        {
            var carrierBusiness = new CarrierDataAccess(installAttributes, logger);
            var response = carrierBusiness.GetTrackingInfo(saleOrderId);

            if (response != null)
            {
                if (string.IsNullOrEmpty(response.TrackingCode))
                {
                    response.TrackingCode = "Inexistente";
                }
                foreach (var occurrence in response.Occurrences)
                {
                    // Only the three known event ids get a description, taken from
                    // OccurrenceDescriptionId member names; any other id keeps its stored
                    // description.
                    switch (occurrence.TrackingOccurrenceEventId)
                    {
                        case (int)OccurrenceEventEnum.CreateOrder:
                            occurrence.TrackingOccurrenceEventDescription = OccurrenceDescriptionId.CreateOrder.ToString();
                            break;
                        case (int)OccurrenceEventEnum.Delivery:
                            occurrence.TrackingOccurrenceEventDescription = OccurrenceDescriptionId.Delivery.ToString();
                            break;
                        case (int)OccurrenceEventEnum.InTransit:
                            occurrence.TrackingOccurrenceEventDescription = OccurrenceDescriptionId.InTransit.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                response = new TrackingInfo() { TrackingCode = "Inexistente" };
            }

            return response;
        }

        /// <summary>
        /// Returns true only when the matched carrier's polling call finishes without throwing.
        /// Mandae, Flash Courier, an unmatched carrier, or a caught error all give false; errors
        /// are logged, not rethrown.
        /// </summary>
        public bool GetTrackingEvents(int saleOrderId)
        {
            var @return = false;
            var saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
            var order = saleOrderBusiness.Get(saleOrderId);

            CarrierValidation carrierValidation = new CarrierValidation();
            carrierValidation = ValidateCarrierExistence(saleOrderId);
            if (carrierValidation?.CarrierConfig != null)
            {
                if (carrierValidation.CarrierConfig.PartnerId == (int)PartnersEnum.Correios)
                {
                    CorreiosBusiness correiosBusiness = new CorreiosBusiness(installAttributes, logger);
                    try
                    {
                        // FeedTracking, like GetTracking below, takes no order id; saleOrderId
                        // only selects the carrier and labels the log.
                        correiosBusiness.FeedTracking();
                        @return = true;
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, "Erro durante a busca de eventos", $"Pedido: [{saleOrderId}] - Serviço: [{(PartnersEnum.Correios).ToString()}] - Error: [{e.InnerException}]",
                            MethodBase.GetCurrentMethod());
                    }
                }
                else if (carrierValidation.CarrierConfig.PartnerId == (int)PartnersEnum.TotalExpress)
                {
                    TotalExpressBusiness totalExpressBusiness = new TotalExpressBusiness(installAttributes, logger);
                    try
                    {
                        totalExpressBusiness.GetTracking();
                        @return = true;
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, "Erro durante a busca de eventos", $"Pedido: [{saleOrderId}] - Serviço: [{(PartnersEnum.TotalExpress).ToString()}] - Error: [{e.InnerException}]",
                            MethodBase.GetCurrentMethod());
                    }
                }
                else if (carrierValidation.CarrierConfig.PartnerId == (int)PartnersEnum.Loggi)
                {
                    ConfigurationSummary conf = new CarrierConfigurationBusiness(installAttributes, logger).GetCompanyPartnerConfig((int)PartnersEnum.Loggi);

                    var loggiBusiness = new LoggiBusiness(installAttributes, logger);

                    try
                    {
                        // conf is read inside the try, so a missing Loggi configuration (null
                        // conf) is logged and returns false here instead of propagating as it does
                        // in ProcessUserQueue.
                        if (!conf.AlternativeService)
                        {
                            loggiBusiness.BuscaEventosNacional(saleOrderId);
                        }
                        else
                        {
                            loggiBusiness.GetOrderStatus(saleOrderId);
                        }
                        @return = true;
                    }
                    catch (Exception e)
                    {
                        logger.WriteError(e, "Erro durante a busca de eventos", $"Pedido: [{saleOrderId}] - Serviço: [{(PartnersEnum.Loggi).ToString()}] - Error: [{e.InnerException}]",
                            MethodBase.GetCurrentMethod());
                    }
                }
            }
            return @return;
        }

        /// <summary>
        /// By default, stock leaves the first active location returned by List. PDV picking orders
        /// use the location named "Expedição" instead. An empty location list, or no location with
        /// that name, throws NullReferenceException before any stock moves.
        /// </summary>
        public void DeliveryOrder(int saleOrderId, Invoice invoice)
        {
            var stockLocationBusiness = new StockLocationBusiness(installAttributes, logger);

            var locations = stockLocationBusiness.List(active: true).ToList();

            // "First" means first in the order List returns, not a configured default location.
            int stockIdToDelivery = locations.FirstOrDefault().StockLocationID;

            PickingOrderBusiness pickingOrderBusiness = new PickingOrderBusiness(installAttributes, logger);
            var pickingOrder = pickingOrderBusiness.GetPickingOrderBySaleOrderId(saleOrderId);
            if (pickingOrder != null && pickingOrder.PickingOrderStatusId == PickingOrderStatusEnum.PDV)
            {
                stockIdToDelivery = locations.FirstOrDefault(aa => aa.Name == "Expedição").StockLocationID;
            }

            //Seleciona os itens que saíram do estoque. Neste momento efetua-se a baixa do estoque definitiva.
            var saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
            // Items are fetched for the chosen location so that Delivery below writes off from
            // that same location.
            var deliveryItems = saleOrderBusiness.GetItemsToDelivery(saleOrderId, stockIdToDelivery);

            //Zera os valores de SaleOrderItem pois não estão cadastrados completamente na tabela.
            deliveryItems.Where(aa => aa.SaleOrderItem == null).ToList().ForEach(aa => aa.SaleOrderItem = new SaleOrderItem());

            // Efetua a baixa do estoque.
            saleOrderBusiness.Delivery(deliveryItems, stockIdToDelivery, "Efetuado automaticamente via API da transportadora",
                DateTime.Now, (int?)invoice?.InvoiceNumber, invoice?.InvoiceSerie ?? "0", deliveryInvoiceEmissionDate: invoice?.IssueDate);

            // Runs only after Delivery returns, so a failure there leaves the picking status
            // unchanged. Any existing picking order is set to PDVDeliveried, not only those in PDV
            // status.
            if (pickingOrder != null)
            {
                pickingOrderBusiness.UpdatePickingOrderStatus(pickingOrder.PickingOrderId, PickingOrderStatusEnum.PDVDeliveried);
            }
        }

        /// <summary>
        /// Unlike GetTrackingInfoAndHistory, returns the stored record as is: possibly null, with
        /// no "Inexistente" code and no event descriptions.
        /// </summary>
        public TrackingInfo GetTrackingInfo(int orderId)
        {
            return new CarrierDataAccess(installAttributes, logger).GetTrackingInfo(orderId);
        }
    }
}
