/*
 * Sends SOAP envelopes by HTTP POST to one configured endpoint and turns the XML replies into
 * model objects. The envelopes are BuscaConsumidor, AtualizaCadastro, ValidaDescontos,
 * InsereVenda, EstornaVenda and EstornaVendaParcial. Each request method follows the same path:
 * fill a string.Format template with values escaped by EscapeXmlArgs, post it through the shared
 * RestClient, log and throw on any reply that is not a successful 200, and otherwise parse the
 * body. Five of the six methods parse through PushXDocument, which throws when the reply has no
 * acoesfidelizacao element, while ValidDiscount parses its reply directly. The two token parsers
 * are static helpers that no method here calls.
 */
using Newtonsoft.Json;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Marka;
using RalsaZo.Models.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using System.Xml.Serialization;

namespace RalsaZo.Business.Partners.Marka
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Each instance holds one RestClient and one logger for its whole life, and every request
    /// method uses both.
    /// </summary>
    public class MarkaApiClient
    {
        /// <summary>
        /// Built once in the constructor from configuration. Every request is created with no
        /// resource, so every call posts to this client's base URL and only the SOAPAction header
        /// and the body change.
        /// </summary>
        private RestClient restClient;
        private ILogger logger;

        /// <summary>
        /// Starts every log title and every exception message, so entries from this client can be
        /// found by it.
        /// </summary>
        private string logPrefix = "Marka";

        /// <summary>
        /// The logger is stored before the RestClient is built, and every request method logs
        /// through it on both success and failure.
        /// </summary>
        public MarkaApiClient(ILogger logger)
        {
            this.logger = logger;
            // The endpoint URL is read from the "Marka:Url" configuration key, once per instance.
            restClient = new RestClient(Configuration.GetString("Marka:Url", null, true));
        }

        /// <summary>
        /// Looks up a customer by CPF with the BuscaConsumidor envelope in phase fase1. The
        /// customer data comes back as a BuscaConsumidorResponse built by PushXDocument.
        /// </summary>
        public BuscaConsumidorResponse GetClient(MarkaClient clientRequest)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "GetClient");

            // Placeholder {0} takes the CPF and {1} to {7} take the seven dadosLogin values. The
            // argument list below must keep exactly this order, because string.Format fills the
            // placeholders by position.
            string bodyTemplateGetClient = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Body>
    <BuscaConsumidor xmlns=""Linker20"">
      <fase>fase1</fase>
        <opcoesbuscaconsumidor>
         <cpf>{0}</cpf>
       </opcoesbuscaconsumidor>

        <dadoslogin>
          <login>{1}</login>
          <senha>{2}</senha>
          <idloja>{3}</idloja>
          <idcliente>{4}</idcliente>
          <codvendedor>{5}</codvendedor>
          <nomevendedor>{6}</nomevendedor>
          <idmaquina>{7}</idmaquina>
       </dadoslogin>

   </BuscaConsumidor>
 </soap:Body>
</soap:Envelope>
";

            // Every argument is XML-escaped before formatting, so a value containing & or < cannot
            // break the envelope. A null value becomes an empty element.
            string bodyRequest = string.Format(bodyTemplateGetClient, EscapeXmlArgs(clientRequest.Client.CPF, clientRequest.FidelityAccount.dadosLogin.login, clientRequest.FidelityAccount.dadosLogin.senha, clientRequest.FidelityAccount.dadosLogin.idloja,
                clientRequest.FidelityAccount.dadosLogin.idcliente, clientRequest.FidelityAccount.dadosLogin.codvendedor, clientRequest.FidelityAccount.dadosLogin.nomevendedor, clientRequest.FidelityAccount.dadosLogin.idmaquina));

            // This label is shared by the error entry and the success entry of this call.
            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            // The envelope is sent as the raw request body, not as a form field.
            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            // The stopwatch starts just before Execute, so the logged time covers the HTTP round
            // trip and, on success, also the parsing in PushXDocument that runs before WriteEvent.
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            // Both checks are needed. A transport failure leaves IsSuccessful false, and any other
            // status, even another 2xx such as 204, is also treated as an error.
            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                // One fresh GUID ties the detailed log entry, which holds status and body, to the
                // short exception message the caller sees.
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // Only the reference reaches the caller. The status code and response body stay in
                // the log.
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            BuscaConsumidorResponse orgResponse = new BuscaConsumidorResponse();

            // PushXDocument throws when the reply has no acoesfidelizacao element. In that case
            // the OK event below is never written, although the HTTP call succeeded.
            var xmlResponse = PushXDocument(restResponse.Content);

            // The full response body is logged on success as well as on failure.
            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }

        /// <summary>
        /// Sends an AtualizaCadastro envelope in phase fase1 with thirteen customer fields followed
        /// by the dadosLogin values. It uses the same send, error and parse path as GetClient.
        /// </summary>
        public BuscaConsumidorResponse UpdateClient(UpdateClientMarka clientRequest)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "UpdateClient");

            // Placeholders {0} to {12} are the customer fields in the order cpf to sexo, and {13}
            // to {19} are the dadosLogin values. The argument list must match this numbering.
            string bodyTemplateGetClient = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
 <soap:Header/>
  <soap:Body>
    <AtualizaCadastro>
       <fase>fase1</fase>
       <cliente>
          <cpf>{0}</cpf>
          <telcelular>{1}</telcelular>
          <nome>{2}</nome>
          <email>{3}</email>
          <datanascimento>{4}</datanascimento>
          <cep>{5}</cep>
          <endereco>{6}</endereco>
          <bairro>{7}</bairro>
          <numero>{8}</numero>
          <complemento>{9}</complemento>
          <codatendente>{10}</codatendente>
          <cartao>{11}</cartao>
          <sexo>{12}</sexo>
      </cliente>
         <dadoslogin>
              <login>{13}</login>
              <senha>{14}</senha>
              <idloja>{15}</idloja>
              <idcliente>{16}</idcliente>
              <codvendedor>{17}</codvendedor>
              <nomevendedor>{18}</nomevendedor>
              <idmaquina>{19}</idmaquina>
         </dadoslogin>
     </AtualizaCadastro>
 </soap:Body>
</soap:Envelope>
";

            // All twenty values pass through EscapeXmlArgs. Non-string values such as dates or
            // numbers are turned into text by Convert.ToString, which uses the current culture.
            string bodyRequest = string.Format(bodyTemplateGetClient, EscapeXmlArgs(clientRequest.UpdateClient.cpf, clientRequest.UpdateClient.telcelular, clientRequest.UpdateClient.nome, clientRequest.UpdateClient.email, clientRequest.UpdateClient.datanascimento,
                clientRequest.UpdateClient.cep, clientRequest.UpdateClient.endereco, clientRequest.UpdateClient.bairro, clientRequest.UpdateClient.numero, clientRequest.UpdateClient.complemento, clientRequest.UpdateClient.codatendente, clientRequest.UpdateClient.cartao, clientRequest.UpdateClient.sexo,
                clientRequest.FidelityAccount.dadosLogin.login, clientRequest.FidelityAccount.dadosLogin.senha, clientRequest.FidelityAccount.dadosLogin.idloja, clientRequest.FidelityAccount.dadosLogin.idcliente, clientRequest.FidelityAccount.dadosLogin.codvendedor,
                clientRequest.FidelityAccount.dadosLogin.nomevendedor, clientRequest.FidelityAccount.dadosLogin.idmaquina));

            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            // Same failure rule as in GetClient: the call fails unless the request succeeded and
            // the status is exactly 200.
            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            BuscaConsumidorResponse orgResponse = new BuscaConsumidorResponse();

            var xmlResponse = PushXDocument(restResponse.Content);

            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }

        /// <summary>
        /// Sends a ValidaDescontos envelope built from the document number, card, net total and
        /// redemption value, and returns the parsed ValidaDescontos element.
        /// </summary>
        public ValidDiscountResponse ValidDiscount(ValidDiscount saleRequest)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "ValidDiscount");

            string bodyTemplateValidaDiscount = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
<soap:Body>
  <fid:ValidaDescontos xmlns:fid=""Linker20"">
      <cpfcnpj>{0}</cpfcnpj>
      <cartao>{1}</cartao>
      <valortotalliquido>{2}</valortotalliquido>
      <valor_resgate>{3}</valor_resgate>
      <dadoslogin>
          <login>{4}</login>
          <senha>{5}</senha>
          <idloja>{6}</idloja>
          <idcliente>{7}</idcliente>
          <codvendedor>{8}</codvendedor>
          <nomevendedor>{9}</nomevendedor>
          <idmaquina>{10}</idmaquina>
      </dadoslogin>

  </fid:ValidaDescontos>
 </soap:Body>
</soap:Envelope>
";

            // Placeholders {0} to {3} are the sale values and {4} to {10} are the dadosLogin
            // values. Numeric amounts are formatted with the current culture by Convert.ToString,
            // so the decimal separator follows the thread culture.
            string bodyRequest = string.Format(bodyTemplateValidaDiscount, EscapeXmlArgs(saleRequest.cpfcnpj, saleRequest.cartao, saleRequest.valortotalliquido, saleRequest.valor_resgate,
                saleRequest.FidelityAccount.dadosLogin.login, saleRequest.FidelityAccount.dadosLogin.senha, saleRequest.FidelityAccount.dadosLogin.idloja,
                saleRequest.FidelityAccount.dadosLogin.idcliente, saleRequest.FidelityAccount.dadosLogin.codvendedor, saleRequest.FidelityAccount.dadosLogin.nomevendedor, saleRequest.FidelityAccount.dadosLogin.idmaquina));

            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            ValidDiscountResponse orgResponse = new ValidDiscountResponse();

            // The reply is parsed here without PushXDocument. No namespace declarations are
            // removed, and no acoesfidelizacao check runs, so an error reply is not turned into an
            // exception at this point.
            var xmlDocument = XDocument.Parse(restResponse.Content);
            // The element named ValidaDescontos is mapped onto ValidDiscountResponse by XmlParse.
            var xmlResponse = (ValidDiscountResponse)XmlParse.XmlParseObject(xmlDocument, typeof(ValidDiscountResponse), "ValidaDescontos");

            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }

        /// <summary>
        /// Sends an InsereVenda envelope in phase fase6. Its template is assembled in three parts:
        /// a header part, one vendaitem block per sale item, and a closing part. Only then is the
        /// whole text passed to string.Format.
        /// </summary>
        public BuscaConsumidorResponse FinalizeSale(InsertSaleMarka saleRequest)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "FinalizeSale");

            // Only the header part holds placeholders {0} to {10}, which are the sale fields. The
            // item blocks carry literal values, and the closing part continues the numbering at
            // {11}.
            string bodyTemplateSale = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
 <soap:Header/>
  <soap:Body>
   <fid:InsereVenda xmlns:fid=""Linker20"">
      <fase>fase6</fase>
      <venda>
         <id_vendapdv>{0}</id_vendapdv>
         <datahora>{1}</datahora>
         <cartao>{2}</cartao>
         <valortotalbruto>{3}</valortotalbruto>
         <descontototalvalor>{4}</descontototalvalor>
         <valortotalliquido>{5}</valortotalliquido>
         <valor_resgate>{6}</valor_resgate>
         <cupomfiscal>{7}</cupomfiscal>
         <formapagamento>{8}</formapagamento>
         <codatendente>{9}</codatendente>
         <codvendedor>{10}</codvendedor>
         <itens>
";

            // Each sale item is appended as its own vendaitem block before the closing part of the
            // template, and item values are escaped here one by one. These blocks are also passed
            // through string.Format later, so a literal { or } in an item value is doubled to stay
            // literal in the Format call that follows.
            saleRequest.SaleMarka.itens.ForEach(saleRequestMarka =>
            {
                bodyTemplateSale = bodyTemplateSale +
                    $@"          <vendaitem>
                   <id_item>{EscapeXmlItem(saleRequestMarka.vendaitem.id_item)}</id_item>
                   <produto>{EscapeXmlItem(saleRequestMarka.vendaitem.produto)}</produto>
                   <codigoproduto>{EscapeXmlItem(saleRequestMarka.vendaitem.codigoproduto)}</codigoproduto>
                   <quantidade>{EscapeXmlItem(saleRequestMarka.vendaitem.quantidade)}</quantidade>
                   <valorbruto>{EscapeXmlItem(saleRequestMarka.vendaitem.valorbruto)}</valorbruto>
                   <descontovalor>{EscapeXmlItem(saleRequestMarka.vendaitem.descontovalor)}</descontovalor>
                   <valorliquido>{EscapeXmlItem(saleRequestMarka.vendaitem.valorliquido)}</valorliquido>
          </vendaitem>
";
            });

            // In this closing part, idmaquina sits at {14}, before idcliente at {15}. This differs
            // from the other envelopes, and the argument list below follows the same order.
            bodyTemplateSale += @"         </itens>
      </venda>
      <dadosLogin>
         <login>{11}</login>
         <senha>{12}</senha>
         <idloja>{13}</idloja>
         <idmaquina>{14}</idmaquina>
         <idcliente>{15}</idcliente>
         <codvendedor>{16}</codvendedor>
         <nomevendedor>{17}</nomevendedor>
      </dadosLogin>
   </fid:InsereVenda>
  </soap:Body>
</soap:Envelope>
";

            // There are eighteen arguments for {0} to {17}. They are matched by index against both
            // fixed parts of the template, however many item blocks sit between them.
            string bodyRequest = string.Format(bodyTemplateSale, EscapeXmlArgs(saleRequest.SaleMarka.id_vendapdv, saleRequest.SaleMarka.datahora, saleRequest.SaleMarka.cartao,
                saleRequest.SaleMarka.valortotalbruto, saleRequest.SaleMarka.descontototalvalor, saleRequest.SaleMarka.valortotalliquido, saleRequest.SaleMarka.valor_resgate,
                saleRequest.SaleMarka.cupomfiscal, saleRequest.SaleMarka.formapagamento, saleRequest.SaleMarka.codatendente, saleRequest.SaleMarka.codvendedor,
                saleRequest.FidelityAccount.dadosLogin.login, saleRequest.FidelityAccount.dadosLogin.senha, saleRequest.FidelityAccount.dadosLogin.idloja, saleRequest.FidelityAccount.dadosLogin.idmaquina,
                saleRequest.FidelityAccount.dadosLogin.idcliente, saleRequest.FidelityAccount.dadosLogin.codvendedor, saleRequest.FidelityAccount.dadosLogin.nomevendedor));

            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            BuscaConsumidorResponse orgResponse = new BuscaConsumidorResponse();

            // The reply is checked and mapped the same way as for a customer lookup.
            var xmlResponse = PushXDocument(restResponse.Content);

            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }

        /// <summary>
        /// Sends an EstornaVenda envelope in phase fase7 for a whole sale, identified by
        /// id_vendapdv, together with the dadosLogin values.
        /// </summary>
        public BuscaConsumidorResponse SaleCancel(SaleCancel saleRequest)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "SaleCancel");



            string bodyTemplateSale = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
 <soap:Header/>
  <soap:Body>
    <EstornaVenda>
       <fase>fase7</fase>
          <id_vendapdv>{0}</id_vendapdv>
         <dadoslogin>
              <login>{1}</login>
              <senha>{2}</senha>
              <idloja>{3}</idloja>
              <idcliente>{4}</idcliente>
              <codvendedor>{5}</codvendedor>
              <nomevendedor>{6}</nomevendedor>
              <idmaquina>{7}</idmaquina>
         </dadoslogin>
     </EstornaVenda>
 </soap:Body>
</soap:Envelope>
";

            // {0} is the sale id and {1} to {7} are the dadosLogin values, in the order the
            // template lists them.
            string bodyRequest = string.Format(bodyTemplateSale, EscapeXmlArgs(saleRequest.Venda.id_vendapdv,
                saleRequest.FidelityAccount.dadosLogin.login, saleRequest.FidelityAccount.dadosLogin.senha, saleRequest.FidelityAccount.dadosLogin.idloja,
                saleRequest.FidelityAccount.dadosLogin.idcliente, saleRequest.FidelityAccount.dadosLogin.codvendedor, saleRequest.FidelityAccount.dadosLogin.nomevendedor, saleRequest.FidelityAccount.dadosLogin.idmaquina));

            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            BuscaConsumidorResponse orgResponse = new BuscaConsumidorResponse();

            var xmlResponse = PushXDocument(restResponse.Content);

            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }

        /// <summary>
        /// Sends an EstornaVendaParcial envelope in phase fase7. It lists only the items to
        /// reverse, each with its id, product code and quantity, under the sale id and card.
        /// </summary>
        public BuscaConsumidorResponse PartialSaleReversal(PartialSaleReversalRequest partialSaleReversal)
        {
            RestRequest restRequest = new RestRequest();
            restRequest.Method = Method.Post;
            restRequest.AddHeader("Content-Type", "text/xml; charset=utf-8");
            restRequest.AddHeader("SOAPAction", "PartialSaleReversal");

            // Only {0} (the sale id) and {1} (the card) are placeholders in this part. The item
            // blocks appended next carry their values directly.
            string bodyTemplateSale = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
 <soap:Header/>
  <soap:Body>
   <fid:EstornaVendaParcial xmlns:fid=""Linker20"">
      <fase>fase7</fase>
      <estorno>
         <id_vendapdv>{0}</id_vendapdv>
         <cartao>{1}</cartao>
         <items>
";

            // As in FinalizeSale, each item value goes through EscapeXmlItem. Its braces are
            // doubled, so they survive the later string.Format call unchanged.
            partialSaleReversal.Estorno.EstornoItem.itens.ForEach(itemsMarka =>
            {
                bodyTemplateSale = bodyTemplateSale +
                    $@"          <EstornoItem>
                   <id_item>{EscapeXmlItem(itemsMarka.id_item)}</id_item>
                   <codigoproduto>{EscapeXmlItem(itemsMarka.codigoproduto)}</codigoproduto>
                   <quantidade>{EscapeXmlItem(itemsMarka.quantidade)}</quantidade>
          </EstornoItem>
";
            });

            // Numbering resumes at {2}, and {2} to {8} hold the seven dadosLogin values. An empty
            // item list leaves an empty items element.
            bodyTemplateSale += @"         </items>
      </estorno>
      <dadosLogin>
         <login>{2}</login>
         <senha>{3}</senha>
         <idloja>{4}</idloja>
         <idcliente>{5}</idcliente>
         <codvendedor>{6}</codvendedor>
         <nomevendedor>{7}</nomevendedor>
         <idmaquina>{8}</idmaquina>
      </dadosLogin>
   </fid:EstornaVendaParcial>
  </soap:Body>
</soap:Envelope>
";

            // Nine arguments fill {0} to {8}. They are the sale id and card followed by the
            // dadosLogin values in template order.
            string bodyRequest = string.Format(bodyTemplateSale, EscapeXmlArgs(partialSaleReversal.Estorno.id_vendapdv, partialSaleReversal.Estorno.cartao,
                partialSaleReversal.FidelityAccount.dadosLogin.login, partialSaleReversal.FidelityAccount.dadosLogin.senha, partialSaleReversal.FidelityAccount.dadosLogin.idloja,
                partialSaleReversal.FidelityAccount.dadosLogin.idcliente, partialSaleReversal.FidelityAccount.dadosLogin.codvendedor,
                partialSaleReversal.FidelityAccount.dadosLogin.nomevendedor, partialSaleReversal.FidelityAccount.dadosLogin.idmaquina));

            string logPostfix = string.Format("{0} -- {1} -- {2}", logPrefix, "MarkaClientRequest", restRequest.Method.ToString());

            restRequest.AddParameter("text/xml", bodyRequest, ParameterType.RequestBody);
            Stopwatch sw = Stopwatch.StartNew();
            RestResponse restResponse = restClient.Execute(restRequest);

            if (!restResponse.IsSuccessful || restResponse.StatusCode != HttpStatusCode.OK)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(restResponse.ErrorException, logPostfix + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
                    errorRef, restResponse.StatusCode, restResponse.Content), MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                throw new Exception(logPrefix + " ApiClient -- Erro ao obter cliente -- ErrorRef:" + errorRef);
            }

            BuscaConsumidorResponse orgResponse = new BuscaConsumidorResponse();

            // The partial reversal reply goes through the same acoesfidelizacao check and action
            // mapping as the other sale calls.
            var xmlResponse = PushXDocument(restResponse.Content);

            logger.WriteEvent(logPostfix + " -- OK", string.Format("StatusCode: {0}; Content: {1}", restResponse.StatusCode, restResponse.Content),
                        MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return xmlResponse;
        }


        /// <summary>
        /// Any value is first turned into text by Convert.ToString. Then &amp;, &lt;, &gt;, quotes
        /// and apostrophes are replaced by XML entities. A null value ends as an empty string.
        /// </summary>
        private static string EscapeXml(object value)
        {
            // For example, "A&B" becomes "A&amp;B", and a null value becomes "".
            return SecurityElement.Escape(Convert.ToString(value)) ?? string.Empty;
        }

        /// <summary>
        /// Escapes an item value for XML and doubles any braces, so the value stays literal when
        /// the assembled template later goes through string.Format.
        /// </summary>
        private static string EscapeXmlItem(object value)
        {
            // For example, the value "x{1}" becomes "x{{1}}" here, and the later string.Format
            // call turns it back into "x{1}" in the body.
            return EscapeXml(value).Replace("{", "{{").Replace("}", "}}");
        }

        /// <summary>
        /// Returns the escaped values as an object array in the same order, so the result can be
        /// passed straight to string.Format as its argument array.
        /// </summary>
        private static object[] EscapeXmlArgs(params object[] values)
        {
            // The cast to object is needed so that the array type matches the params object[]
            // argument of string.Format.
            return values.Select(v => (object)EscapeXml(v)).ToArray();
        }

        /// <summary>
        /// Maps a SOAP reply onto BuscaConsumidorResponse. The acoesfidelizacao element must be
        /// present. Without it, the reply is treated as an error and reported through an exception.
        /// </summary>
        public static BuscaConsumidorResponse PushXDocument(string xml)
        {
            BuscaConsumidorResponse moResponse = new BuscaConsumidorResponse();
            var xmlDocument = XDocument.Parse(xml);

          
            // Removes every xmlns declaration attribute from all elements before the elements are
            // looked up by plain local name.
            xmlDocument.Descendants().Attributes().Where(x => x.IsNamespaceDeclaration).Remove();

            // The first acoesfidelizacao element anywhere in the document decides success. An
            // element that is present but empty gives "" and still counts as success.
            moResponse.acoesfidelizacao = xmlDocument.Descendants("acoesfidelizacao").FirstOrDefault()?.Value;
            if (moResponse.acoesfidelizacao == null)
            {
                // The error code and message are read only to build the exception. The moResponse
                // object holding them is never returned.
                moResponse.coderro = xmlDocument.Descendants("coderro").FirstOrDefault()?.Value;
                moResponse.msgerro = xmlDocument.Descendants("msgerro").FirstOrDefault()?.Value;
                // When msgerro is missing, the exception message is empty and the caller gets no
                // error text from the reply.
                throw new Exception(moResponse.msgerro??"");
            }

            // Each of the eight acao sections is mapped by XmlParse from its own element name into
            // its own model type.
            moResponse.acao_A_cadastro = (acao_A_Cadastro)XmlParse.XmlParseObject(xmlDocument, typeof(acao_A_Cadastro), "acao_A_cadastro");
            moResponse.acao_B_Ticket_de_Ofertas = (acao_B_Ticket_De_Ofertas)XmlParse.XmlParseObject(xmlDocument, typeof(acao_B_Ticket_De_Ofertas), "acao_B_Ticket_de_Ofertas");
            moResponse.acao_C_campanha = (acao_C_Campanha)XmlParse.XmlParseObject(xmlDocument, typeof(acao_C_Campanha), "acao_C_campanha");
            moResponse.acao_D_mensagem = (acao_D_Mensagem)XmlParse.XmlParseObject(xmlDocument, typeof(acao_D_Mensagem), "acao_D_mensagem");
            moResponse.acao_E_ListadeOfertas = (acao_E_Listadeofertas)XmlParse.XmlParseObject(xmlDocument, typeof(acao_E_Listadeofertas), "acao_E_ListadeOfertas");
            moResponse.acao_F_desconto = (acao_F_Desconto)XmlParse.XmlParseObject(xmlDocument, typeof(acao_F_Desconto), "acao_F_desconto");
            moResponse.acao_G_Cupomdesconto = (acao_G_Cupomdesconto)XmlParse.XmlParseObject(xmlDocument, typeof(acao_G_Cupomdesconto), "acao_G_Cupomdesconto");
            moResponse.acao_H_saldo = (acao_H_Saldo)XmlParse.XmlParseObject(xmlDocument, typeof(acao_H_Saldo), "acao_H_saldo");
            // On success, coderro and msgerro are still copied when present, so a reply can carry
            // actions and error fields at the same time.
            moResponse.coderro = xmlDocument.Descendants("coderro").FirstOrDefault()?.Value;
            moResponse.msgerro = xmlDocument.Descendants("msgerro").FirstOrDefault()?.Value;
            return moResponse;
        }

        /// <summary>
        /// Removes namespace declarations in the same way, then maps the retornatoken element onto
        /// GeraTokenResponse. Unlike PushXDocument, it does no error check of its own.
        /// </summary>
        public static GeraTokenResponse PushXDocumentForGeraToken(string xml)
        {
            GeraTokenResponse moResponse = new GeraTokenResponse();
            var xmlDocument = XDocument.Parse(xml);
            // This is the same declaration cleanup as in PushXDocument, applied before the lookup
            // by local name.
            xmlDocument.Descendants()
               .Attributes()
               .Where(x => x.IsNamespaceDeclaration)
               .Remove();
            // The same retornatoken element name is used here and in
            // PushXDocumentForValidateToken, so only the target type differs.
            return (GeraTokenResponse)XmlParse.XmlParseObject(xmlDocument, typeof(GeraTokenResponse), "retornatoken");
        }

        /// <summary>
        /// Works like PushXDocumentForGeraToken, but maps the retornatoken element onto
        /// ValidateTokenResponse.
        /// </summary>
        public static ValidateTokenResponse PushXDocumentForValidateToken(string xml)
        {
            ValidateTokenResponse moResponse = new ValidateTokenResponse();
            var xmlDocument = XDocument.Parse(xml);
            xmlDocument.Descendants()
               .Attributes()
               .Where(x => x.IsNamespaceDeclaration)
               .Remove();
            // Any exception thrown by XDocument.Parse for malformed XML reaches the caller
            // unchanged, because nothing here catches it.
            return (ValidateTokenResponse)XmlParse.XmlParseObject(xmlDocument, typeof(ValidateTokenResponse), "retornatoken");
        }
    }
}
