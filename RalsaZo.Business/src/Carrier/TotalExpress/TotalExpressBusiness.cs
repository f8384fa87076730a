/*
 * Registers shipments for pickup with a carrier's SOAP service, and pulls tracking updates back
 * into local storage, using RestSharp. The constructor loads a partner configuration and builds
 * one RestClient with HTTP basic authentication, which both service calls share. RegisterCollect
 * maps a SaleOrderShipment through orderShipmentToTotalExpressRequest, serializes the result to
 * XML, wraps it in a SOAP envelope built by hand, and reads the response elements to set success
 * and log counts. GetTracking sends a fixed query, walks each returned order, and stores a
 * finished or returned occurrence based on that order's last status entry.
 */
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess.Carrier;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Carrier.TotalExpress;
using RalsaZo.Models.Common;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RalsaZo.Business.Carrier.TotalExpress
{
    public class TotalExpressBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private CarrierConfigurationBusiness carrierConfigurationBusiness;
        /// <summary>
        /// Supplies the endpoint, user and password. It is read once in the constructor and not
        /// refreshed afterwards.
        /// </summary>
        private ConfigurationSummary configurationSummary;
        private RestClient client;

        /// <summary>
        /// The configuration lookup runs here, so every request made by this instance goes to the
        /// same endpoint with the same credentials. Resource names such as "RegistraColeta" resolve
        /// relative to that endpoint.
        /// </summary>
        public TotalExpressBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            carrierConfigurationBusiness = new CarrierConfigurationBusiness(installAttributes, logger);
            configurationSummary = carrierConfigurationBusiness.GetCompanyPartnerConfig(12);
            client = new RestClient(new RestClientOptions(configurationSummary.Endpoint) { Authenticator = new HttpBasicAuthenticator(configurationSummary.User, configurationSummary.Password), Encoding = Encoding.UTF8 });
        }

        /// <summary>
        /// Success is set only when the response contains RegistraColetaResponse children, and
        /// Error only when an exception reaches the outer catch. When the response has neither
        /// those children nor a fault, the result returns with its defaults.
        /// </summary>
        public TrackingCreated RegisterCollect(SaleOrderShipment saleOrderShipment)
        {
            var result = new TrackingCreated();
            var request = new RestRequest("RegistraColeta", Method.Post) { RequestFormat = DataFormat.Xml };

            request.AddHeader("SOAPAction", "urn:RegistraColeta#RegistraColeta");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader);

            var req = orderShipmentToTotalExpressRequest(saleOrderShipment);


            // The XML declaration is omitted because the serialized request is embedded inside the
            // envelope body below, where a declaration would be invalid.
            XmlSerializer xsSubmit = new XmlSerializer(typeof(RegistraColetaRequest));
            var xml = "";

            using (var sww = new UTF8StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                {
                    xsSubmit.Serialize(writer, req);
                    xml = sww.ToString();
                }
            }

            // The serialized RegistraColetaRequest becomes the only child of urn:RegistraColeta,
            // so the service receives the request in its SOAP body.
            var strg = @"<soapenv:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:RegistraColeta"" xmlns:soapenc=""http://schemas.xmlsoap.org/soap/encoding/""><soapenv:Header/><soapenv:Body><urn:RegistraColeta soapenv:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/"">" + xml + "</urn:RegistraColeta></soapenv:Body></soapenv:Envelope>";

            request.AddParameter(string.Empty, strg, ParameterType.RequestBody);

            // Forces RestSharp to treat the reply as XML. The body is still parsed by hand from
            // Content below.
            request.OnBeforeDeserialization = resp => resp.ContentType = "text/xml";

            try
            {
                var responseFinal = client.Execute<object>(request);

                // Empty or non-XML content makes Parse throw. The outer catch then records the
                // exception message in result.Error.
                var resultXDoc = XDocument.Parse(responseFinal.Content);

                var billTransactionResults = new List<XElement>();

                try
                {
                    // Matches only an unqualified RegistraColetaResponse element. If none exists,
                    // FirstOrDefault yields null and ToList throws. The inner catch logs that
                    // failure, the list stays empty, and control moves on to the fault branch.
                    billTransactionResults = resultXDoc.Descendants(XName.Get("RegistraColetaResponse"))
                                                   .Select(response => response.Elements()).FirstOrDefault().ToList();

                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "Falha no registro de coleta.", $"Pedido: [{saleOrderShipment.SaleOrderId}]", MethodBase.GetCurrentMethod());
                }

                if (billTransactionResults != null && billTransactionResults.Count() > 0)
                {
                    // The mere presence of an ErrosIndividuais element marks failure, whatever it
                    // contains.
                    if (billTransactionResults.Where(x => x.Name.LocalName == "ErrosIndividuais").FirstOrDefault() != null)
                    {
                        result.Success = false;
                        // If CodigoProc, ItensProcessados or ItensRejeitados is absent, .Value
                        // throws on null. That exception lands in the outer catch and is recorded
                        // as result.Error.
                        logger.WriteMessage("RegisterCollect", "Código Processamento: " + billTransactionResults.Where(x => x.Name.LocalName == "CodigoProc").FirstOrDefault().Value +
                            "\nItens Processados: " + billTransactionResults.Where(x => x.Name.LocalName == "ItensProcessados").FirstOrDefault().Value +
                            "\nItens Rejeitados: " + billTransactionResults.Where(x => x.Name.LocalName == "ItensRejeitados").FirstOrDefault().Value +
                            "\nDescrição do Erro: " + billTransactionResults.Where(x => x.Name.LocalName == "ErrosIndividuais").FirstOrDefault().Value + "\n", MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        result.Success = true;
                        logger.WriteMessage("RegisterCollect", "Código Processamento: " + billTransactionResults.Where(x => x.Name.LocalName == "CodigoProc").FirstOrDefault().Value +
                            "\nItens Processados: " + billTransactionResults.Where(x => x.Name.LocalName == "ItensProcessados").FirstOrDefault().Value +
                            "\nItens Rejeitados: " + billTransactionResults.Where(x => x.Name.LocalName == "ItensRejeitados").FirstOrDefault().Value +
                            "\nNúmero Protocolo: " + billTransactionResults.Where(x => x.Name.LocalName == "NumProtocolo").FirstOrDefault().Value, MethodBase.GetCurrentMethod());
                    }
                }
                else
                {
                    // Looks for unqualified faultstring elements anywhere in the reply. The first
                    // one found is logged, and result.Success is not touched.
                    var faults = resultXDoc.Descendants(XName.Get("faultstring")).ToList();

                    if (faults != null && faults.Count() > 0)
                    {
                        logger.WriteError(null, faults.Where(x => x.Name.LocalName == "faultstring").FirstOrDefault().Value ?? "", null, MethodBase.GetCurrentMethod());
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the inner exception and copies only the outer message into the returned
                // result.
                logger.WriteError(ex, "Erro durante chamada ao serviço da transportadora.", $"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
                result.Error = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Takes no input and returns nothing. Its effect is the tracking occurrences it saves.
        /// Exceptions raised outside the per-order try, such as a parse failure or a missing
        /// ObterTrackingResponse, propagate to the caller.
        /// </summary>
        public void GetTracking()
        {
            var request = new RestRequest("ObterTracking", Method.Post) { RequestFormat = DataFormat.Xml };
            request.AddHeader("SOAPAction", "urn:ObterTracking#ObterTracking");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader);


            // DataConsulta is sent empty, so the query carries no date value.
            var strg = @"<soapenv:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:ObterTracking""><soapenv:Header/><soapenv:Body><urn:ObterTracking soapenv:encodingStyle=""http://schemas.xmlsoap.org/soap/encoding/""><ObterTrackingRequest xsi:type=""web:ObterTrackingRequest"" xmlns:web=""http://edi.totalexpress.com.br/soap/webservice_v26.total""><DataConsulta xsi:type=""xsd:date""></DataConsulta></ObterTrackingRequest></urn:ObterTracking></soapenv:Body></soapenv:Envelope>";

            request.AddBody(strg, "text/xml");
            request.OnBeforeDeserialization = resp => resp.ContentType = "text/xml";

            var response = client.Execute<object>(request);

            var resultXDoc = XDocument.Parse(response.Content);

            var b2cSaleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
            var carrierDataAccess = new CarrierDataAccess(installAttributes, logger);

            // Builds one child list per ObterTrackingResponse element. Only the first list is used
            // below.
            var billTransactionResults = resultXDoc.Descendants(XName.Get("ObterTrackingResponse"))
                                                   .Select(result => result.Elements().ToList()).ToList();

            var codProc = billTransactionResults.FirstOrDefault().Where(x => x.Name.LocalName == "CodigoProc").FirstOrDefault().Value;

            logger.WriteMessage("Requisição efetuada", "Código de Processamento: " + codProc, MethodBase.GetCurrentMethod());

            // Each ArrayLoteRetorno lot contributes the items found in its first
            // ArrayEncomendaRetorno.
            foreach (var loteRetorno in billTransactionResults.FirstOrDefault().Where(x => x.Name.LocalName == "ArrayLoteRetorno").ToList())
            {
                foreach (var retornoPedido in loteRetorno.Descendants(XName.Get("ArrayEncomendaRetorno")).FirstOrDefault().Elements("item").ToList())
                {
                    // Read outside the try, so an item without a Pedido element stops the whole
                    // loop with an exception.
                    var codPedido = retornoPedido.Element("Pedido").Value;

                    try
                    {
                        // The returned order is discarded. Any exception from this call is caught
                        // below, and the order is skipped.
                        b2cSaleOrderBusiness.Get(int.Parse(codPedido));

                        // Takes the last item in document order as the latest status.
                        var ultimaOcorrencia = retornoPedido.Element("ArrayStatusTotal").Descendants(XName.Get("item")).LastOrDefault();

                        var statusCodigo = ultimaOcorrencia.Descendants(XName.Get("CodStatus")).FirstOrDefault().Value;
                        // DateTime.Parse uses the current culture to read DataStatus.
                        var dataEvento = DateTime.Parse(ultimaOcorrencia.Element("DataStatus").Value);

                        var infoTracking = carrierDataAccess.GetTrackingInfo(int.Parse(codPedido));

                        // For example, a last status with CodStatus "104" stores FINISHED at its
                        // DataStatus date, and "1" stores RETURNED. Any other code stores nothing.
                        if (statusCodigo == "104")
                            carrierDataAccess.CarrierSaveTrackingOccurrence(infoTracking.TrackingInfoId, OccurrenceEventEnum.FINISHED, dataEvento);
                        else if (statusCodigo == "1")
                            carrierDataAccess.CarrierSaveTrackingOccurrence(infoTracking.TrackingInfoId, OccurrenceEventEnum.RETURNED, dataEvento);

                    }
                    catch (Exception ex)
                    {
                        logger.WriteError(ex, "Falha na busca de tracking. Pedido não localizado.", $"Pedido: [" + codPedido + "]", MethodBase.GetCurrentMethod());
                    }

                }
            }
        }

        /// <summary>
        /// Builds a request holding a single Encomenda with a single NFe. Service type, delivery
        /// type, volume count, freight condition, nature and ICMS exemption are fixed values, not
        /// taken from the shipment.
        /// </summary>
        public RegistraColetaRequest orderShipmentToTotalExpressRequest(SaleOrderShipment saleOrderShipment)
        {
            var request = new RegistraColetaRequest();

            var encom = new Encomenda();

            // Prefers B2cSaleOrderID when present. For example, B2cSaleOrderID 5531 gives Pedido
            // "5531", and a null B2cSaleOrderID falls back to SaleOrderId.
            encom.Pedido = saleOrderShipment.B2cSaleOrderID.HasValue ? saleOrderShipment.B2cSaleOrderID.ToString() : saleOrderShipment.SaleOrderId.ToString();
            encom.TipoServico = "1";
            encom.TipoEntrega = "0";
            encom.Volumes = 1;
            encom.CondFrete = "CIF";
            encom.Natureza = "Teste";
            encom.IsencaoIcms = 1;

            encom.DestNome = saleOrderShipment.DestinationAddress.ReceiverName;
            encom.DestCpfCnpj = saleOrderShipment.DestinationAddress.ReceiverDocument;
            encom.DestEnd = saleOrderShipment.DestinationAddress.Street;
            encom.DestEndNum = saleOrderShipment.DestinationAddress.Number;
            encom.DestCompl = saleOrderShipment.DestinationAddress.Complement;
            encom.DestPontoRef = saleOrderShipment.DestinationAddress.Reference;
            encom.DestBairro = saleOrderShipment.DestinationAddress.Neighborhood;
            encom.DestCidade = saleOrderShipment.DestinationAddress.City;
            encom.DestEstado = saleOrderShipment.DestinationAddress.State;
            encom.DestPais = saleOrderShipment.DestinationAddress.Country;
            encom.DestCep = saleOrderShipment.DestinationAddress.PostalCode;

            // The invoice totals go through a string round trip before decimal.Parse. Both the
            // ToString and the Parse use the current culture.
            var nfe = new NFe()
            {
                NfeNumero = saleOrderShipment.Invoice.Number.ToString(),
                NfeSerie = saleOrderShipment.Invoice.Serie,
                NfeChave = saleOrderShipment.Invoice.Key,
                NfeValTotal = decimal.Parse(saleOrderShipment.Invoice.TotalValue.ToString()),
                NfeValProd = decimal.Parse(saleOrderShipment.Invoice.TotalProductsValue.ToString()),
                NfeData = saleOrderShipment.Invoice.Date.Value
            };

            encom.DocFiscalNFe.Add(nfe);

            request.Encomendas.Add(encom);

            return request;
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default. Overriding Encoding makes the XmlWriter that
        /// wraps it see UTF-8 instead.
        /// </summary>
        internal class UTF8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
