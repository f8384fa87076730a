/*
 * Turns incoming ticket notifications into calls on an external REST service and holds the JSON
 * shapes it exchanges. Webhook picks an action from the ticket status. UpdateTicket and
 * FinishTicket each fetch a fresh token with GetToken, resolve the protocol number to the
 * service's internal id with GetAtendimento, then post a rebuilt description as form fields. Each
 * HTTP failure is logged under a new GUID that also appears in the thrown exception's message, so
 * a caller's error can be matched to the logged status code and body.
 */
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace RalsaZo.Business.Partners.Brabedor
{
    public class BrabedorComosApiClient
    {
        private readonly string apiUrl;
        private readonly string apiUserName;
        private readonly string apiPassword;
        private Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// The service address and credentials are read from configuration once here and stay fixed
        /// for the life of the instance.
        /// </summary>
        public BrabedorComosApiClient(Erp.Interfaces.Logging.ILogger logger)
        {
            this.apiUrl = Library.Configuration.GetString("Brabedor:Cosmos:ApiUrl");
            this.apiUserName = Library.Configuration.GetString("Brabedor:Cosmos:ApiUserName");
            this.apiPassword = Library.Configuration.GetString("Brabedor:Cosmos:ApiPassword");
            this.logger = logger;
        }

        /// <summary>
        /// Routes by status: "Pendente" and "Resolvido" go to FinishTicket, "Fechado" returns
        /// without any HTTP call, and every other value, null included, goes to UpdateTicket, since
        /// a C# string switch sends null to default.
        /// </summary>
        public void Webhook(TicketInfo ticketInfo)
        {
            switch (ticketInfo.status)
            {
                case "Pendente":
                case "Resolvido":
                    this.FinishTicket(ticketInfo);
                    return;

                case "Fechado":
                    return;

                default:
                    this.UpdateTicket(ticketInfo);
                    return;
            }
        }

        /// <summary>
        /// Posts the configured credentials as a JSON body to v1/security/token and returns the
        /// deserialized token. A new RestClient is built per call, and a non-success response
        /// throws instead of returning null.
        /// </summary>
        public TokenResponse GetToken()
        {
            var tokenRequest = new TokenRequest
            {
                Username = this.apiUserName,
                Password = this.apiPassword
            };
            var body = JsonHelper.Serialize(tokenRequest);
            var client = new RestClient(new RestClientOptions(this.apiUrl) { MaxTimeout = -1 });
            var request = new RestRequest("v1/security/token", Method.Post);
            request.AddHeader("Content-Type", "application/json");
            request.AddStringBody(body, DataFormat.Json);
            var rquestMethod = $"Brabedor Cosmos Api -- {request.Resource} -- {request.Method.ToString()}";

            var response = client.Execute<TokenResponse>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{rquestMethod} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception($"Falha ao obter token. -- ErrorRef:{errorRef}");
            }

            return response.Data;
        }

        /// <summary>
        /// Looks up a record by protocol number, placed in the URL path as given, and returns it
        /// only when the payload carries a dados object.
        /// </summary>
        public Atendimento GetAtendimento(TokenResponse token, string protocolo)
        {
            var client = new RestClient(new RestClientOptions(this.apiUrl) { MaxTimeout = -1 });
            var request = new RestRequest($"v1/atendimento/listar/{protocolo}", Method.Get);
            request.AddHeader("Authorization", $"Bearer { token.access_token }");
            var rquestMethod = $"Brabedor Cosmos Api -- {request.Resource} -- {request.Method.ToString()}";

            var response = client.Execute<Atendimento>(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{rquestMethod} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception($"Falha ao obter atendimento. -- ErrorRef:{errorRef}");
            }

            // Covers both a null Data and a payload without dados. Because of this check, callers
            // can read dados.Id without a null test. This failure is thrown without a log entry.
            if (response.Data?.dados == null)
            {
                throw new Exception($"Atendimento não encontrado. -- Protocolo:{protocolo}");
            }

            return response.Data;
        }

        /// <summary>
        /// Runs three requests in order: token, record lookup, then the update post. If either of
        /// the first two throws, nothing is posted.
        /// </summary>
        public void UpdateTicket(TicketInfo ticketInfo)
        {
            var token = this.GetToken();
            var atendimento = this.GetAtendimento(token, ticketInfo.protocolo);
            var client = new RestClient(new RestClientOptions(this.apiUrl) { MaxTimeout = -1 });
            var request = new RestRequest("v1/atendimento/atualizar-atendimento", Method.Post);
            request.AddHeader("Authorization", $"Bearer { token.access_token }");
            // Forces multipart/form-data so atendimentoId and solucao go as multipart fields
            // rather than a URL-encoded form.
            request.AlwaysMultipartFormData = true;
            request.AddParameter("atendimentoId", atendimento.dados.Id);
            request.AddParameter("solucao", this.GetDescription(ticketInfo));
            var rquestMethod = $"Brabedor Cosmos Api -- {request.Resource} -- {request.Method.ToString()}";

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{rquestMethod} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception($"Falha ao atualizar atendimento. -- ErrorRef:{errorRef}");
            }
        }

        /// <summary>
        /// Uses the same sequence and form fields as UpdateTicket; only the endpoint and the error
        /// message differ.
        /// </summary>
        public void FinishTicket(TicketInfo ticketInfo)
        {
            var token = this.GetToken();
            var atendimento = this.GetAtendimento(token, ticketInfo.protocolo);
            var client = new RestClient(new RestClientOptions(this.apiUrl) { MaxTimeout = -1 });
            var request = new RestRequest("v1/atendimento/tratar-atendimento", Method.Post);
            request.AddHeader("Authorization", $"Bearer { token.access_token }");
            request.AlwaysMultipartFormData = true;
            request.AddParameter("atendimentoId", atendimento.dados.Id);
            request.AddParameter("solucao", this.GetDescription(ticketInfo));
            var rquestMethod = $"Brabedor Cosmos Api -- {request.Resource} -- {request.Method.ToString()}";

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{rquestMethod} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new Exception($"Falha ao finalizar atendimento. -- ErrorRef:{errorRef}");
            }
        }

        /// <summary>
        /// Splits descricao at "\n\n", drops blocks starting with six dashes or "!**", prefixes the
        /// first kept block with the bracketed status and joins the blocks with
        /// "&lt;br/&gt;&lt;br/&gt;". Example: status "Pendente" and "A\n\n------ x\n\nB" give
        /// "[Pendente] -- A&lt;br/&gt;&lt;br/&gt;B". Only a bare "\n\n" splits, so text separated
        /// by "\r\n\r\n" stays one block.
        /// </summary>
        private string GetDescription(TicketInfo ticketInfo)
        {
            var lines = new List<string>();
            foreach (var line in ticketInfo.descricao.Split(new string[] { "\n\n" }, StringSplitOptions.None))
            {
                if (!line.StartsWith("------") && !line.StartsWith("!**"))
                {
                    lines.Add(line);
                }
            }
            // At least one block must survive the filter, or this index throws on the empty list.
            lines[0] = $"[{ticketInfo.status}] -- {lines[0]}";
            return string.Join("<br/><br/>", lines.ToArray());
        }

        public class TokenRequest
        {
            public string Username { get; set; }

            public string Password { get; set; }
        }

        /// <summary>
        /// Within this class only access_token is read. Expiry fields are not checked, since each
        /// operation requests a new token.
        /// </summary>
        public class TokenResponse
        {
            public string access_token { get; set; }

            public string token_type { get; set; }

            public float expires_in { get; set; }

            public string created { get; set; }

            public string expires { get; set; }
        }

        /// <summary>
        /// status picks the action and prefixes the text, protocolo locates the record, and
        /// descricao supplies the text. id and titulo are not read in this class.
        /// </summary>
        public class TicketInfo
        {
            public string id { get; set; }

            public string protocolo { get; set; }

            public string status { get; set; }

            public string titulo { get; set; }

            public string descricao { get; set; }
        }

        public class Atendimento
        {
            public bool sucesso { get; set; }

            public Dados dados { get; set; }
        }

        /// <summary>
        /// Only Id is read in this class, sent as the atendimentoId form field.
        /// </summary>
        public class Dados
        {
            public string Id { get; set; }

            public int AnoAtendimento { get; set; }

            public int CodSequencialAtendimento { get; set; }

            public string NumProtocolo { get; set; }

            public int AtendimentoEncerrado { get; set; }

            public string AreaTratamentoAtt { get; set; }

            public string Descricao { get; set; }

            public int IdTipoClassificacao1 { get; set; }

            public string TipoClassificacao1 { get; set; }

            public object IdTipoClassificacao2 { get; set; }

            public object TipoClassificacao2 { get; set; }

            public string Historico { get; set; }

            public string PrazoReposta { get; set; }

            public bool AtendimentoBloqueado { get; set; }

            public string LoginUsuarioBloqueio { get; set; }

            public object[] MotivosEncerramento { get; set; }

            public Formulario Formulario { get; set; }

            public Anexo[] Anexos { get; set; }
        }

        public class Formulario
        {
            public string Cidade { get; set; }

            public string Nome { get; set; }

            public string Email { get; set; }

            public string Cpf { get; set; }

            public string Uf { get; set; }

            public string Telefone { get; set; }
        }

        public class Anexo
        {
            public string nomeArquivo { get; set; }

            public string nomeOriginalArquivo { get; set; }

            public string tamanhoArquivo { get; set; }

            public string downloadArquivo { get; set; }

            public string dataInsercao { get; set; }

            public string nomeUsuarioInsercao { get; set; }
        }
    }
}
