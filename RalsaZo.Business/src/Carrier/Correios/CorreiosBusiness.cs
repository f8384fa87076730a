/*
 * Calls the Correios SOAP services over HTTP basic authentication to request a shipping label, get
 * its check digit, find a service id by description, close a PLP, and poll the last tracking
 * events. Results are stored as tracking records and occurrences through CarrierDataAccess. Each
 * operation fills a model object, serializes it with XmlSerializer and no XML declaration, and
 * pastes the result into a hand-written SOAP envelope. A string replace then gives the root tag a
 * namespace prefix, and the operation reads the unqualified "return" elements from the reply. The
 * client and request fields are shared by every method, and each call rebuilds the request.
 * GetTracking swaps the client for the alternative endpoint, and that swap lasts for the rest of
 * the instance's life. FeedTracking chains ObjectList into GetTracking, and GetPostTag must run
 * before CreatePLP, because the PLP uses the label code and the tracking record that GetPostTag
 * saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess.Carrier;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Carrier.Correios;
using RalsaZo.Models.Common;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Sale;
using RestSharp;
using RestSharp.Authenticators;

namespace RalsaZo.Business.Carrier.Correios
{
    /// <summary>
    /// The partner configuration is loaded once, in the constructor. Each method then creates its
    /// own business and data-access helpers from installAttributes and logger, so these two fields
    /// are the only dependencies passed in.
    /// </summary>
    public class CorreiosBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private CarrierConfigurationBusiness carrierConfigurationBusiness;
        /// <summary>
        /// Holds the endpoint, both credential pairs, service id, contract number and posting card
        /// number for the Correios partner. The fields are read throughout the class and never
        /// reloaded after construction.
        /// </summary>
        private ConfigurationSummary configurationSummary;
        /// <summary>
        /// Created for the main endpoint, then replaced by GetTracking. Any later call on the same
        /// instance therefore goes to the alternative endpoint with the alternative credentials.
        /// </summary>
        private RestClient client;
        /// <summary>
        /// Every SOAP method assigns a fresh request here before building its body. Nothing from
        /// one call's headers or body carries into the next.
        /// </summary>
        private RestRequest request;

        public CorreiosBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            carrierConfigurationBusiness = new CarrierConfigurationBusiness(installAttributes, logger);
            // The partner id is the Correios member of PartnersEnum. Whatever this returns drives
            // every endpoint and credential used below.
            configurationSummary = carrierConfigurationBusiness.GetCompanyPartnerConfig((int)PartnersEnum.Correios);
            // The same User and Password sent as basic authentication are also copied into each
            // SOAP body further down.
            client = new RestClient(new RestClientOptions(configurationSummary.Endpoint) { Authenticator = new HttpBasicAuthenticator(configurationSummary.User, configurationSummary.Password) });
        }

        /// <summary>
        /// Solicitar etiqueta para o serviço de postagem. A etiqueta vem sem o digito verificador.
        /// </summary>
        public string GetPostTag(int saleOrderId)
        {
            // ServiceId is stored as a string and parsed with Int64.Parse in the initializer
            // below. That parse sits outside the try block, so a non-numeric id throws to the
            // caller instead of being logged.
            string idService = configurationSummary.ServiceId;

            // Montar request
            request = new RestRequest(string.Empty, Method.Post);
            request.RequestFormat = DataFormat.Xml;
            // The SOAPAction header selects the remote operation. The Body element produced below
            // must match it.
            request.AddHeader("SOAPAction", "http://cliente.bean.master.sigep.bsb.correios.com.br/AtendeCliente/solicitaEtiquetas");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);
            CarrierBusiness carrierBusiness = new CarrierBusiness(installAttributes, logger);
            // Runs outside the try block, so a failure here, or a null result, reaches the caller.
            // The CNPJ of the sale order's carrier configuration becomes the identifier sent to
            // Correios.
            CarrierValidation pat = carrierBusiness.ValidateCarrierExistence(saleOrderId);

            SolicitaEtiquetas solicitaEtiquetas = new SolicitaEtiquetas
            {
                TipoDestinatario = "C", //C = Cliente; D = Coluna de postagem (DETRAN e Receita)
                Identificador = pat.CarrierConfig.CNPJ,
                QtdEtiquetas = 1,
                IdServico = Int64.Parse(idService),
                Usuario = configurationSummary.User,
                Senha = configurationSummary.Password
            };

            string requestXml = string.Empty;
            // UTF8StringWriter makes the XmlWriter report UTF-8 rather than StringWriter's default
            // UTF-16. OmitXmlDeclaration keeps the fragment embeddable inside the envelope body.
            XmlSerializer serializer = new XmlSerializer(typeof(SolicitaEtiquetas));
            using (StringWriter textWriter = new UTF8StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                    {
                        serializer.Serialize(xmlWriter, solicitaEtiquetas);
                        requestXml = textWriter.ToString();
                    }
                }

                string fullRequestXml = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:cli=\"http://cliente.bean.master.sigep.bsb.correios.com.br/\"><soapenv:Header/><soapenv:Body>" + requestXml + "</soapenv:Body></soapenv:Envelope>";
                // Replace changes every occurrence of the text. If the serialized root is
                // <solicitaEtiquetas>...</solicitaEtiquetas>, both tags become
                // cli:solicitaEtiquetas, bound to the namespace declared on the envelope.
                fullRequestXml = fullRequestXml.Replace("solicitaEtiquetas", "cli:solicitaEtiquetas");

                request.AddBody(fullRequestXml, "text/xml");

                string TrackingCode = string.Empty;
                // All failures from here on are logged, not thrown. A missing "return" element, a
                // parse error or a database error leaves the method returning whatever
                // TrackingCode held at that point.
                try
                {
                    //Fazer o request
                    string tags = XDocument.Parse(client.Execute<object>(request).Content).Descendants(XName.Get("return")).FirstOrDefault().Value;

                    //pega codigo de rastreamento
                    List<string> trackingcodes = new List<string>();
                    // The reply is a comma-separated list of labels. Only one label is asked for,
                    // so only the first entry is used below.
                    trackingcodes = tags.Split(',').ToList();

                    //cria código verificador
                    string code2Op = string.Empty;
                    // Runs after the label request has already been executed, so GetVerifyingDigit
                    // overwriting the shared request field does not affect it. Exceptions it
                    // throws land in the catch below.
                    code2Op = GetVerifyingDigit(new List<string>() { trackingcodes.FirstOrDefault() }).FirstOrDefault();
                    // Replaces the character at zero-based index 10 with the returned digit. For
                    // example, "XX12345678 YY" with digit "9" becomes "XX123456789YY". A label
                    // shorter than 11 characters, or a null digit, throws and is logged.
                    TrackingCode = trackingcodes.FirstOrDefault().Remove(10, 1).Insert(10, code2Op);

                    if (!string.IsNullOrEmpty(TrackingCode))
                    {
                        CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes, logger);
                        // The tracking row must be saved before it is read back. The read on the
                        // next step is the only way this method obtains the TrackingInfoId needed
                        // for the occurrence.
                        carrierDataAccess.CarrierSaveTrackingInfo(saleOrderId, TrackingCode, DateTime.Now, PartnersEnum.Correios);

                        TrackingInfo tracking = carrierDataAccess.GetTrackingInfo(saleOrderId);

                        // If the save succeeded but this step fails, the code is still returned,
                        // with no TAG_GENERATED occurrence recorded.
                        carrierDataAccess.CarrierSaveTrackingOccurrence(tracking.TrackingInfoId, OccurrenceEventEnum.TAG_GENERATED, DateTime.Now);
                    }
                }
                catch (Exception ex)
                {
                    // The label code stays empty if the failure happened before it was assigned.
                    // If the failure came during the database work, the already-built code is
                    // returned anyway.
                    logger.WriteError(ex, $"Error ao resgatar etiqueta dos Correios para o pedido: {saleOrderId}",
                    $"Error [{ex.InnerException}]", MethodBase.GetCurrentMethod());
                }
            
            return TrackingCode;
        }

        /// <summary>
        /// Solicitar o dígito verificador de uma determinada etiqueta. 
        /// </summary>
        public List<string> GetVerifyingDigit(List<string> objectNumbers)
        {
            // Montar request
            request = new RestRequest(string.Empty, Method.Post);
            // Uses the same envelope technique as GetPostTag, with the
            // geraDigitoVerificadorEtiquetas action and root tag.
            request.RequestFormat = DataFormat.Xml;
            request.AddHeader("SOAPAction", "http://cliente.bean.master.sigep.bsb.correios.com.br/AtendeCliente/geraDigitoVerificadorEtiquetas");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);

            GeraDigitoVerificadorEtiquetas geraDigitoVerificadorEtiquetas = new GeraDigitoVerificadorEtiquetas();

            // Lista de etiquetas sem dígito verificador
            geraDigitoVerificadorEtiquetas.Etiquetas = objectNumbers;
            geraDigitoVerificadorEtiquetas.Usuario = configurationSummary.User;
            geraDigitoVerificadorEtiquetas.Senha = configurationSummary.Password;
            string requestXml = string.Empty;
            XmlSerializer serializer = new XmlSerializer(typeof(GeraDigitoVerificadorEtiquetas));
            
            using (StringWriter textWriter = new UTF8StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(xmlWriter, geraDigitoVerificadorEtiquetas);
                    requestXml = textWriter.ToString();
                }
            }

            string fullRequestXml = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:cli=\"http://cliente.bean.master.sigep.bsb.correios.com.br/\"><soapenv:Header/><soapenv:Body>" + requestXml + "</soapenv:Body></soapenv:Envelope>";
            // Gives the serialized root tag the cli prefix so it resolves to the namespace
            // declared in the envelope.
            fullRequestXml = fullRequestXml.Replace("geraDigitoVerificadorEtiquetas", "cli:geraDigitoVerificadorEtiquetas");

            request.AddBody(fullRequestXml, "text/xml");

            //Fazer o request
            var response = XDocument.Parse(client.Execute<object>(request).Content);
            var lista = new List<string>();

            // Retorno cliente dos Correios
            foreach (var result in response.Descendants(XName.Get("return")).ToList())
            {
                lista.Add(result.Value);
            }

            return lista;
        }

        /// <summary>
        /// Searches contracts, then posting cards, then services, for a service whose "descricao"
        /// starts with serviceDescription, and returns its "id". If nothing matches, the empty
        /// string is returned. An empty serviceDescription matches every service.
        /// </summary>
        public string GetServiceId(string serviceDescription)
        {
            // Montar request
            request = new RestRequest(string.Empty, Method.Post);
            request.RequestFormat = DataFormat.Xml;
            request.AddHeader("SOAPAction", "http://cliente.bean.master.sigep.bsb.correios.com.br/AtendeCliente/buscaCliente");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);

            BuscaCliente buscaCliente = new BuscaCliente
            {
                Usuario = configurationSummary.User,
                Senha = configurationSummary.Password,
                IdContrato = configurationSummary.ContractNumber,
                IdCartaoPostagem = configurationSummary.PostCardNumber
            };

            string requestXml = string.Empty;
            XmlSerializer serializer = new XmlSerializer(typeof(BuscaCliente));

            using (StringWriter textWriter = new UTF8StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(xmlWriter, buscaCliente);
                    requestXml = textWriter.ToString();
                }
            }

            string fullRequestXml = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:cli=\"http://cliente.bean.master.sigep.bsb.correios.com.br/\"><soapenv:Header/><soapenv:Body>" + requestXml + "</soapenv:Body></soapenv:Envelope>";
            fullRequestXml = fullRequestXml.Replace("buscaCliente", "cli:buscaCliente");

            request.AddBody(fullRequestXml, "text/xml");

            // Forces RestSharp to treat the reply as XML. The raw Content is still what gets
            // parsed below.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "text/xml"; };

            var response = client.Execute<object>(request);

            var serviceId = string.Empty;

            //Verificar qual o id que corresponde ao servico passado como parametro
            var contratos = XDocument.Parse(response.Content).Descendants(XName.Get("return")).ToList().Elements(XName.Get("contratos")).ToList();

            foreach (var contrato in contratos)
            {
                var cartoesPostagem = contrato.Elements(XName.Get("cartoesPostagem")).ToList();

                foreach (var cartaoPostagem in cartoesPostagem)
                {
                    // A posting card without this element makes FirstOrDefault return null.
                    // Reading Value then throws, and nothing in this method catches it.
                    var codigoAdministrativo = cartaoPostagem.Elements(XName.Get("codigoAdministrativo")).FirstOrDefault().Value;
                    var servicos = cartaoPostagem.Elements(XName.Get("servicos")).ToList();

                    foreach (var servico in servicos)
                    {
                        if (servico.Element(XName.Get("descricao")).Value.StartsWith(serviceDescription))
                        {
                            serviceId = servico.Element(XName.Get("id")).Value;
                            // The break leaves only the innermost services loop. Scanning
                            // continues over the remaining cards and contracts. If two cards each
                            // have a matching service, the id from the later card is the one
                            // returned.
                            break;
                        }
                    }
                }
            }

            return serviceId;
        }

        /// <summary>
        /// Asks for the last event of each given code and records a POSTED occurrence for matching
        /// statuses. Request and parse failures before the inner try block propagate to the caller;
        /// FeedTracking catches them.
        /// </summary>
        public void GetTracking(List<string> ObjectList)
        {
            // Rebuilds the shared client for the alternative endpoint and credentials. The SOAP
            // body below still carries the main User and Password.
            client = new RestClient(new RestClientOptions(configurationSummary.AlternativeEndpoint) { Authenticator = new HttpBasicAuthenticator(configurationSummary.AlternativeUser, configurationSummary.AlternativePassword) });

            // Montar request
            request = new RestRequest(string.Empty, Method.Post);
            request.RequestFormat = DataFormat.Xml;
            // Unlike the other operations, the SOAPAction header here is the bare operation name,
            // and the envelope uses the "res" namespace.
            request.AddHeader("SOAPAction", "buscaEventos");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);
            
            BuscaEventos buscaEventos = new BuscaEventos
            {
                Usuario = configurationSummary.User,
                Senha = configurationSummary.Password,
                Lingua = 101,
                Tipo = "L",
                Resultado = "U" //Ultimo evento
            };
            
            // The codes are joined with no separator. For example, ["AA1", "BB2"] produces
            // "AA1BB2". An empty list leaves Objetos at whatever value the model starts with.
            foreach (var obj in ObjectList)
            {
                buscaEventos.Objetos += obj;
            }

            var requestXml = string.Empty;

            var serializer = new XmlSerializer(typeof(BuscaEventos));

                using (var textWriter = new UTF8StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings()
                    { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                    {
                        serializer.Serialize(xmlWriter, buscaEventos);
                        requestXml = textWriter.ToString();
                    }
                }

            // The prefix replace runs first, and then the whole envelope is parsed. Malformed XML
            // throws here, before any request is sent.
            XDocument fullRequestXml = XDocument.Parse(("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:res=\"http://resource.webservice.correios.com.br/\"><soapenv:Header/><soapenv:Body>" + requestXml + "</soapenv:Body></soapenv:Envelope>").Replace("buscaEventos", "res:buscaEventos"));
            // Clearing the declaration keeps the sent body consistent with the other operations,
            // which send no XML declaration.
            fullRequestXml.Declaration = null;

            request.AddBody(fullRequestXml.ToString(), "text/xml");

            request.OnBeforeDeserialization = resp => { resp.ContentType = "text/xml"; };
            
            var response = client.Execute<object>(request);
            
            CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes,logger);
            // Parsed outside the try block, so an empty or non-XML reply throws to the caller.
            List<XElement> valores = new List<XElement>(XDocument.Parse(response.Content).Descendants(XName.Get("return")));
            try
            {
                // A reply without "qtd" throws on Value. Because that happens inside the try, it
                // is only logged, and no occurrences are processed.
                logger.WriteMessage("Busca efetuada.", $"Número de objetos: {valores.Elements(XName.Get("qtd")).FirstOrDefault().Value}", MethodBase.GetCurrentMethod());

                foreach (XElement children in valores.Elements(XName.Get("objeto")).ToList())
                {
                    var trackingCode = children.Elements(XName.Get("numero")).FirstOrDefault().Value;
                    // If no tracking record matches the code, trackingInfo is null. Saving an
                    // occurrence then throws, which aborts the rest of the objects.
                    TrackingInfo trackingInfo = carrierDataAccess.GetTrackingInfoByTrackingCode(trackingCode, PartnersEnum.Correios);

                    var eventos = children.Elements(XName.Get("evento")).ToList();

                    foreach (var evt in eventos)
                    {
                        var status = eventos.Elements(XName.Get("status")).FirstOrDefault().Value;

                        //Se o evento for igual a etiqueta postada, registrar ocorrência.
                        if (status == "0" || status == "1" || status == "23")
                        {
                            // The occurrence is stamped with the current time, not the event date
                            // from the reply.
                            carrierDataAccess.CarrierSaveTrackingOccurrence(trackingInfo.TrackingInfoId,
                                OccurrenceEventEnum.POSTED, DateTime.Now);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao tentar recuperar informações das ocorrências, junto ao serviço dos Correios"
                ,$@"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns the codes of non-finalized tracking records whose sale order's carrier
        /// configuration has the Correios partner id. Each record triggers one carrier lookup by
        /// sale order.
        /// </summary>
        public List<string> ObjectList()
        {
            // Obter lista de objetos cujos prazos para carga não foram atingidos
            CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes,logger);
            
            List<string> objectListNoStatus = new List<string>();
            List<TrackingInfo> trackingCollection = new List<TrackingInfo>();
            // A failure partway through is logged, and the codes collected so far are still
            // returned.
            try
            {
                trackingCollection = carrierDataAccess.GetTrackingInfoNotFinalized();

                CarrierBusiness carrierBusiness = new CarrierBusiness(installAttributes, logger);

                foreach (var tracking in trackingCollection)
                {
                    if (carrierBusiness.ValidateCarrierExistence(tracking.SaleOrderId).CarrierConfig.PartnerId == (int)PartnersEnum.Correios)
                    {
                        objectListNoStatus.Add(tracking.TrackingCode);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro na busca dos registros de tracking pendentes de consulta junto aos Correios"
                ,$@"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
            }

            return objectListNoStatus;
        }

        /// <summary>
        /// The tracking update job: collect pending codes, then query Correios for them. Any
        /// exception from either step is logged here, and nothing is thrown.
        /// </summary>
        public void FeedTracking()
        {
            try
            {
                logger.WriteMessage("Recuperando lista de objetos para consulta", null, MethodBase.GetCurrentMethod());
                List<string> listOfObj = new List<string>();
                listOfObj = ObjectList();

                logger.WriteMessage($@"Consultando ocorrências junto ao serviço dos Correios"
                , null, MethodBase.GetCurrentMethod());
                // Called even when the list is empty, so a request is still sent.
                GetTracking(listOfObj);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Falha no processo de atualização de ocorrências",
                $@"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Fecha um PLP no Serviço dos Correios e a retorna
        /// </summary>
        public string CreatePLP(int saleOrderId, string trackingCode)
        {
            // Montar request
            request = new RestRequest(string.Empty, Method.Post);
            request.RequestFormat = DataFormat.Xml;
            request.AddHeader("SOAPAction", "http://cliente.bean.master.sigep.bsb.correios.com.br/AtendeCliente/fechaPlpVariosServicos");
            request.AddHeader("Content-Type", "text/xml;charset=UTF-8");
            request.AddParameter("Accept-Encoding", "UTF-8", ParameterType.HttpHeader, true);

            FechaPlpVariosServicos fechaPlpVariosServicos = new FechaPlpVariosServicos();

            // The sale order id doubles as the client-side PLP id here. BuildPlpXml uses it the
            // same way.
            fechaPlpVariosServicos.CartaoPostagem = configurationSummary.PostCardNumber;
            fechaPlpVariosServicos.IdPlpCliente = saleOrderId.ToString();
            // Strips the check digit GetPostTag inserted. For example, "XX123456789YY" becomes
            // "XX12345678YY". This runs outside the try, so a null or too-short code throws to the
            // caller.
            fechaPlpVariosServicos.ListaEtiquetas = trackingCode.Remove(10, 1);
            fechaPlpVariosServicos.Usuario = configurationSummary.User;
            fechaPlpVariosServicos.Senha = configurationSummary.Password;

            //#####MONTAR O XML CORREIOSLOG

            Correioslog correioslog = BuildPlpXml(saleOrderId, trackingCode);

            string pLP = string.Empty;
            try
            {
                var correiosLogXml = string.Empty;
                XmlSerializer serializerCorreioslog = new XmlSerializer(typeof(Correioslog));
                using (StringWriter textWriter = new UTF8StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                    {
                        serializerCorreioslog.Serialize(xmlWriter, correioslog);
                        correiosLogXml = textWriter.ToString();
                    }
                }
                // The serialized correioslog document is wrapped in a CDATA section and placed as
                // text inside the request element.
                fechaPlpVariosServicos.Xml = $@"<![CDATA[{correiosLogXml}]]>";
                
                string requestXml = string.Empty;
                XmlSerializer serializer = new XmlSerializer(typeof(FechaPlpVariosServicos));

                using (StringWriter textWriter = new UTF8StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true }))
                    {
                        serializer.Serialize(xmlWriter, fechaPlpVariosServicos);
                        requestXml = textWriter.ToString();
                    }
                }

                string fullRequestXml = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:cli=\"http://cliente.bean.master.sigep.bsb.correios.com.br/\"><soapenv:Header/><soapenv:Body>" + requestXml + "</soapenv:Body></soapenv:Envelope>";
                // The serializer escaped the < and > of the CDATA text. These replaces turn every
                // &lt; and &gt; in the whole envelope back into literal characters, so the CDATA
                // markup and the embedded document reach the server unescaped.
                fullRequestXml = fullRequestXml.Replace("fechaPlpVariosServicos", "cli:fechaPlpVariosServicos").Replace("&lt;", "<").Replace("&gt;", ">");

                request.AddBody(fullRequestXml, "text/xml");

                request.OnBeforeDeserialization = resp => { resp.ContentType = "text/xml"; };

                // Any failure from serialization to parsing jumps to the outer catch, leaving pLP
                // empty.
                XDocument response = XDocument.Parse(client.Execute<object>(request).Content);

                //Fazer o request
                try
                {
                    // A reply without "return" is logged as no PLP generated, and pLP stays empty.
                    pLP = response.Descendants(XName.Get("return")).FirstOrDefault().Value;
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, "A PLP não foi gerada", $@"Erro: [{ex.InnerException}]"
                    , MethodBase.GetCurrentMethod());
                }

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro durante criação da PLP", $@"Erro: [{ex.InnerException}]"
                    , MethodBase.GetCurrentMethod());
            }

            //#### Criar Ocorrência Plp criada
            try
            {
                CarrierDataAccess carrierDataAccess = new CarrierDataAccess(installAttributes, logger);

                // The tracking record is read even when no PLP came back. If the record is
                // missing, saving the occurrence fails and the error is logged.
                TrackingInfo tracking = carrierDataAccess.GetTrackingInfo(saleOrderId);

                if (!string.IsNullOrEmpty(pLP))
                {
                    carrierDataAccess.CarrierSaveTrackingOccurrence(tracking.TrackingInfoId, OccurrenceEventEnum.PLP_CREATED, DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro ao salvar ocorrência após criação da PLP",
                $@"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
            }
            return pLP;
        }

        /// <summary>
        /// Fills the correioslog document from the sale order, the billing company address and the
        /// company configuration. Unknown fields are set to empty strings so that elements are
        /// still emitted. On failure, it returns whatever was assigned before the exception.
        /// </summary>
        public Correioslog BuildPlpXml(int saleOrderId, string trackingCode)
        {
            // Instanciar camada de negócio
            SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);
            CompanyAddressBusiness companyAddressBusiness = new CompanyAddressBusiness(installAttributes, logger);
            CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness
            (installAttributes, logger);
            Correioslog correioslog = new Correioslog();

            // Montar xml 

            try
            {
                //####MONTAR CORREIOSLOG
                SaleOrder order = saleOrderBusiness.Get(saleOrderId);
                CompanyAddress companyAddress = companyAddressBusiness.Get(billingAddress: true);
                // The configuration is fetched by a fixed argument, not by anything tied to the
                // sale order.
                CompanyConfiguration companyConfiguration = companyConfigurationBusiness.Get(1);

                // The file type and version strings are sent as fixed values in the embedded
                // document.
                correioslog.Tipo_arquivo = "Postagem";
                correioslog.Versao_arquivo = "2.3";
                // Id_plp matches the IdPlpCliente that CreatePLP puts on the request.
                correioslog.Plp = new Plp
                {
                    Cartao_postagem = configurationSummary.PostCardNumber,
                    Id_plp = saleOrderId.ToString(),
                    Mcu_unidade_postagem = string.Empty,
                    Nome_unidade_postagem = string.Empty,
                    Valor_global = string.Empty
                };
                // The ?? "" fallbacks turn null address or company fields into empty strings. A
                // null companyAddress or companyConfiguration throws here; Plp has already been
                // set by then.
                correioslog.Remetente = new Remetente
                {
                    Bairro_remetente = companyAddress.Quarter ?? "",
                    Celular_remetente = "",
                    Cep_remetente = companyAddress.ZipCode ?? "",
                    Cidade_remetente = companyAddress.City ?? "",
                    Codigo_administrativo = "",
                    Complemento_remetente = companyAddress.AddressComplement ?? "",
                    Email_remetente = companyConfiguration.Email ?? "",
                    Fax_remetente = "",
                    Logradouro_remetente = companyAddress.StreetName ?? "",
                    Nome_remetente = companyConfiguration.OfficialName ?? "",
                    Numero_contrato = configurationSummary.ContractNumber ?? "",
                    Numero_diretoria = "",
                    Numero_remetente = companyAddress.StreetNumber ?? "",
                    Telefone_remetente = companyConfiguration.Phone ?? "",
                    Uf_remetente = $@"<![CDATA[{companyAddress.StateUF}]]>"
                };
                // A null order or delivery address throws while this initializer is evaluated.
                // Tipo_arquivo, Plp and Remetente are already set at that point, but Objeto_postal
                // is left unassigned.
                correioslog.Objeto_postal = new Objeto_postal
                {
                    Codigo_objeto_cliente = "",
                    Codigo_servico_postagem = "",
                    Cubagem = "",
                    Data_postagem_sara = "",
                    Numero_comprovante_postagem = "",
                    Numero_etiqueta = trackingCode ?? "",
                    Peso = "",
                    Rt1 = "",
                    Rt2 = "",
                    Status_processamento = "",
                    Valor_cobrado = "", 
                    Destinatario = new Destinatario
                    {
                        Celular_destinatario = "",
                        Complemento_destinatario = order.DeliveryAddress.Complement ?? "" ,
                        Email_destinatario = order.Client.Email ?? "",
                        Logradouro_destinatario = order.DeliveryAddress.Address ?? "",
                        Nome_destinatario = order.Client.Name ?? "",
                        Numero_end_destinatario = order.DeliveryAddress.Number ?? "",
                        Telefone_destinatario = order.Client.Phone ?? ""
                    },
                    Nacional = new Nacional
                    {
                        Bairro_destinatario = "",
                        Centro_custo_cliente = "", 
                        Cep_destinatario = order.DeliveryAddress.Zipcode ?? "",
                        Cidade_destinatario = order.DeliveryAddress.City ?? "",
                        Codigo_usuario_postal = "",
                        Descricao_objeto = "",
                        Natureza_nota_fiscal = "", 
                        Numero_nota_fiscal = "", 
                        Serie_nota_fiscal = "",
                        Uf_destinatario = $@"<![CDATA[{order.DeliveryAddress.State}]]>",
                        Valor_a_cobrar = "", 
                        Valor_nota_fiscal = "" 
                    },
                    Servico_adicional = new Servico_adicional
                    {
                        Codigo_servico_adicional = new List<string>() { "" },
                        Valor_declarado = ""
                    },
                    Dimensao_objeto = new Dimensao_objeto
                    {
                        Dimensao_altura = "",
                        Dimensao_comprimento = "",
                        Dimensao_diametro = "",
                        Dimensao_largura = "",
                        Tipo_objeto = ""
                    }
                };
            }
            catch (Exception ex)
            {
                // Errors are only logged here. CreatePLP goes on to serialize and send whatever
                // object is returned.
                logger.WriteError(ex, "Erro durante construção do objeto para criar a PLP"
                    , $@"Erro: [{ex.InnerException}]", MethodBase.GetCurrentMethod());
            }

            return correioslog;
        }
    }

    /// <summary>
    /// StringWriter reports UTF-16 by default, and XmlWriter.Create over a TextWriter takes that
    /// writer's encoding. Overriding Encoding makes every serializer in this class report UTF-8.
    /// The text in memory is still a .NET string either way.
    /// </summary>
    internal class UTF8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
}
