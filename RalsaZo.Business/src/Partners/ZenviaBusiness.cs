/*
 * Connects the company's SMS sending to Zenvia's REST API and keeps campaigns, messages and
 * recipients in a local store. The constructor loads the Zenvia partner configuration once: the
 * API address and credentials go into config, and the prepaid credit balance goes into user. Later
 * sends read and debit that balance and save it back through PartnersBusiness. Campaigns are
 * stored locally with their messages and recipients. SendCampaign then passes each message to
 * SendMessage, which posts a sendSmsRequest body and stores the returned status code on the
 * message. Status queries use the GET path and update the same local message records.
 */
using RalsaZo.Business.UpStore;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.UpStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using RalsaZo.Models.Utils;

namespace RalsaZo.Business.Partners
{
    public class ZenviaBusiness
    {
        /// <summary>
        /// Passed to every data access and business object this class creates, so each one works
        /// against the same installation.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// API address and credentials for the Zenvia REST calls, read from the partner
        /// configuration. GetZenviaClient refuses to build a client while it is null.
        /// </summary>
        private readonly ZenviaConfiguration config;
        /// <summary>
        /// Holds the credit Balance that SendMessage checks and DebitPlan reduces. It stays null
        /// when the stored ConfigJson is empty, and SendMessage then fails on its balance check.
        /// </summary>
        private readonly ZenviaUser user;
        private readonly RalsaZo.DataAccess.Partners.PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        public ZenviaBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersDataAccess = new RalsaZo.DataAccess.Partners.PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);

            // Config and user are read from two different JSON properties of the same Zenvia
            // partner record.
            var partnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Zenvia);
            this.config = JsonConvert.DeserializeObject<ZenviaConfiguration>(partnerConfig.PartnerConfig.ConfigJson);

            if (!string.IsNullOrEmpty(partnerConfig.ConfigJson))
            {
                this.user = JsonConvert.DeserializeObject<ZenviaUser>(partnerConfig.ConfigJson);
            }
        }

        public ZenviaUser GetUser()
        {
            return user;
        }

        private void SaveConfiguration()
        {
            // Saves the whole user object, so every field of it is written back along with the
            // changed Balance.
            var jsonConfiguration = JsonConvert.SerializeObject(this.user);

            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Zenvia, jsonConfiguration, null, true);
        }

        private void SaveConfiguration(ZenviaUser user)
        {
            var jsonConfiguration = JsonConvert.SerializeObject(user);

            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Zenvia, jsonConfiguration, null, true);
        }

        /// <summary>
        /// Adds the quantity of the purchased store product to the credit balance and saves it.
        /// When a user already exists, the local variable is the same object as the field, so the
        /// in-memory balance changes too. When none exists, a new user is saved, but this
        /// instance's field stays null.
        /// </summary>
        public void UpdatePlanWithPackage(int upstoreProductId)
        {
            var user = GetUser();
            var package = new UpStoreBusiness(installAttributes, logger).ProductGet(upstoreProductId, null);

            if (GetUser() == null)
            {
                user = new ZenviaUser();
            }

            // Example: a balance of 10 and a package Quantity of 500 gives 510.
            user.Balance += package.Quantity;

            this.SaveConfiguration(user);
        }

        //Obter lista de base de dados
        public List<ZenviaDatabase> ListDatabases()
        {
            // Exactly three fixed contact lists are returned, and only the client list is marked
            // active. Each list creates its own data access object and loads all of its contacts
            // when this method is called.
            var databases = new List<ZenviaDatabase>()
            {
                new ZenviaDatabase()
                {
                    Name = "Clientes",
                    Active = true,
                    Class = "icon clients",
                    Contacts = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).ListClients()
                },
                new ZenviaDatabase()
                {
                    Name = "Clientes Loja Virtual",
                    Active = false,
                    Class = "icon clients-store",
                    Contacts = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).ListCommerceClients()
                },
                new ZenviaDatabase()
                {
                    Name = "Fornecedores",
                    Active = false,
                    Class = "icon suppliers",
                    Contacts = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).ListSuppliers()
                }
            };

            return databases;
        }

        //Cria ou obtém contato da base local
        public ZenviaTarget GetOrCreateTarget(ZenviaTarget target)
        {
            // Looks up the target by its own ID and by the linked person. A new record is created
            // only when that lookup returns nothing, so calling this again does not add a
            // duplicate.
            var dbTarget = GetTarget(target.ID, target.PersonID);

            if (dbTarget == null)
                dbTarget = CreateTarget(target);

            return dbTarget;
        }

        //Cria um novo destinatário
        public ZenviaTarget CreateTarget(ZenviaTarget target)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            var zenviaTarget = dataAccess.CreateTarget(target);

            return zenviaTarget;
        }

        //Obtém um destinatário
        public ZenviaTarget GetTarget(int? targetId, int? personId)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            var newList = dataAccess.GetTarget(targetId, personId);

            return newList;
        }

        private string FormatPhoneNumber(string phoneNumber)
        {
            // The input must have at least two characters, because Substring throws on shorter
            // strings. A number that already starts with "55" is returned as it is, without
            // removing punctuation.
            if (phoneNumber.Substring(0, 2) == "55")
                return phoneNumber;

            // Removes every non-digit and adds the 55 prefix. Example: "(11) 98765-4321" becomes
            // "5511987654321".
            return String.Format("55{0}", Regex.Replace(phoneNumber, @"\D+", ""));
        }

        //Cria uma nova campanha
        public ZenviaCampaign CreateCampaign(ZenviaCampaign campaign)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            // The campaign is saved first so its ID exists before the messages are linked to it
            // through SourceKey.
            var newCampaign = dataAccess.CreateCampaign(campaign);

            foreach (var item in newCampaign.Messages)
            {
                // Messages without a Target are neither saved nor linked. A Target whose ID is 0
                // has not been saved yet, so it is created here to get an ID.
                if (item.Target != null)
                {
                    if (item.Target.ID == 0)
                        item.Target = dataAccess.CreateTarget(item.Target);

                    item.TargetID = item.Target.ID;
                    item.SourceKey = newCampaign.ID;

                    dataAccess.CreateMessage(item);
                }
            }

            return newCampaign;
        }

        //Basucar campanha
        public ZenviaCampaign GetCampaign(int campaignId)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            var campaign = dataAccess.GetCampaign(campaignId);

            foreach (var message in campaign.Messages)
            {
                // A message that has never had a status has a null LastStatusCode. That is mapped
                // to -1 before being cast to the enum for its description.
                message.StatusCodeDescription = GetStatusCodeDescription((ZenviaStatusCodeEnum)(message.LastStatusCode ?? -1));
            }

            return campaign;
        }

        public ZenviaCampaign SendCampaign(int campaignId)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            var campaign = GetCampaign(campaignId);
            // Every message is given the same send time, the local current time, which later goes
            // into the request's schedule field.
            campaign.Schedule = DateTime.Now;
            campaign.Sent = true;

            foreach (var message in campaign.Messages)
            {
                if (message.Target != null)
                {
                    message.Schedule = campaign.Schedule;

                    // A failure on one message, including a missing balance, only marks that
                    // message with -1, so the loop goes on to the rest of the campaign.
                    try
                    {
                        var messageStatus = SendMessage(message);
                        message.LastStatusCode = messageStatus.LastStatusCode;
                    }
                    catch
                    {
                        message.LastStatusCode = -1;
                    }

                    // SendMessage has already saved the message; it is saved again here with the
                    // -1 code when sending threw. The campaign row is updated only after all of
                    // its messages have been handled.
                    dataAccess.UpdateMessage(message);
                }
            }

            dataAccess.UpdateCampaign(campaign);

            return campaign;
        }

        //Basucar histórico de campanhas
        public List<ZenviaCampaign> GetCampaignHistory(DateTime? startDate, DateTime? endDate, string campaignName)
        {
            var dataAccess = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger);

            var campaignHistory = dataAccess.GetCampaignHistory(startDate, endDate, campaignName);

            return campaignHistory;
        }

        //Dedução de crédito para envio de mensagens
        private void DebitPlan(int messages)
        {
            // Balance can go below zero here, because only SendMessage checks it, and only for at
            // least one credit. Each debit saves the full user configuration right away.
            user.Balance -= messages;
            SaveConfiguration();
        }

        //Obtém a descrição do código de status da Zenvia
        private string GetStatusCodeDescription(ZenviaStatusCodeEnum statusCode)
        {
            // If the description lookup throws, for example for the -1 used for unknown or failed
            // statuses, a fixed Portuguese text is returned instead.
            try
            {
                return statusCode.GetEnumDescription();
            }
            catch
            {
                return "Status desconhecido";
            }
        }

        //Obtém a descrição do código de detalhe da Zenvia
        private string GetDetailCodeDescription(ZenviaDetailCodeEnum detailCode)
        {
            try
            {
                return detailCode.GetEnumDescription();
            }
            catch
            {
                return "Detalhe desconhecido";
            }
        }

        //Consulta o status da mensagem na Zenvia
        public ZenviaMessage GetMessageStatus(int messageId)
        {
            // Calls GET {ApiUrl}/get-sms-status/{messageId}, so the local message ID doubles as
            // the Zenvia message ID. This matches the id sent in BuildZenviaSendMessageRequest.
            var messageStatus = ParseZenviaGetMessageStatusResponse(
                Get("get-sms-status", new[] { messageId.ToString() }));

            var message = GetMessage(messageId, null, null);
            message.LastStatusCode = (int)messageStatus.StatusCode;
            message.StatusCodeDescription = GetStatusCodeDescription(messageStatus.StatusCode);

            return new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).UpdateMessage(message);
        }

        //Criar uma mensagem
        public ZenviaMessage CreateMessage(ZenviaMessage message)
        {
            // The target is resolved or created first so that TargetID refers to a stored record
            // before the message itself is saved.
            if (message.Target == null)
                throw new InvalidOperationException("Não é foi possível criar a mensagem pois o alvo não estava definido.");

            message.Target = GetOrCreateTarget(message.Target);
            message.TargetID = message.Target.ID;

            return new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).CreateMessage(message);
        }

        //Envia uma mensagem
        public ZenviaMessage SendMessage(ZenviaMessage message)
        {
            // The request body is built before the balance check, so a message without Target or
            // Schedule fails here even when there is credit.
            var jsonPost = BuildZenviaSendMessageRequest(message);
            var user = GetUser();

            // When user is null, this line throws outside the try block, so the error reaches the
            // caller instead of becoming a Generic_Error status.
            if (user.Balance < 1)
                throw new InvalidOperationException("Não foi possível realizar o envio da mensagem pois não há saldo suficiente para realizar o envio.");

            ZenviaMessageStatus messageStatus;

            try
            {
                var payload = Post("send-sms", jsonPost);
                var parsedResponse = ParseZenviaSendMessageResponse(payload);

                // A credit is debited only when Zenvia returns a status other than Generic_Error.
                // A reply without sendSmsResponse parses to null, which throws on this line and
                // lands in the catch below without any debit.
                if (parsedResponse.StatusCode != ZenviaStatusCodeEnum.Generic_Error)
                    DebitPlan(1);

                messageStatus = parsedResponse;
            }
            catch
            {
                // Any HTTP, parsing or network failure is stored as Generic_Error, so the message
                // is still saved with a status.
                messageStatus = new ZenviaMessageStatus() { StatusCode = ZenviaStatusCodeEnum.Generic_Error, DetailCode = ZenviaDetailCodeEnum.Generic_Error };
            }

            message.LastStatusCode = (int)messageStatus.StatusCode;
            message.StatusCodeDescription = GetStatusCodeDescription((ZenviaStatusCodeEnum)message.LastStatusCode);

            return new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).UpdateMessage(message);
        }

        //Consulta o status da mensagem na Zenvia e atualiza no banco de dados local
        public List<ZenviaMessage> UpdateMessageStatus(List<ZenviaMessage> messages)
        {
            List<ZenviaMessage> result = new List<ZenviaMessage>();

            foreach (var item in messages)
            {
                // Messages are queried one at a time, each with its own HTTP call and database
                // update, and the result keeps the input order.
                result.Add(UpdateMessageStatus(item));
            }

            return result;
        }

        //Consulta o status da mensagem na Zenvia e atualiza no banco de dados local
        public ZenviaMessage UpdateMessageStatus(ZenviaMessage message)
        {
            try
            {
                // Replaces the argument with the freshly loaded and updated record. If the query
                // fails, the caller's object is kept and marked -1 instead.
                message = GetMessageStatus(message.ID);
            }
            catch
            {
                message.LastStatusCode = -1;
                message.StatusCodeDescription = "Status desconhecido";
            }

            return new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).UpdateMessage(message);
        }

        //Obtém mensagem por id, id da origem ou chave da origem
        public ZenviaMessage GetMessage(int? messageId, int? sourceId, int? sourceKey)
        {
            var message = new RalsaZo.DataAccess.Partners.ZenviaDataAccess(installAttributes, logger).GetMessage(messageId, sourceId, sourceKey);

            if (message == null)
                return null;

            // The recipient is loaded only when TargetID is positive, so Target stays unset for
            // messages without a stored recipient.
            if (message.TargetID > 0)
                message.Target = GetTarget(message.TargetID, null);

            message.StatusCodeDescription = GetStatusCodeDescription((ZenviaStatusCodeEnum)(message.LastStatusCode ?? -1));

            return message;
        }

        private string BuildPayload(string title, string content)
        {
            // An empty title returns the content unchanged. Otherwise the content is inserted as
            // raw JSON under that key; for example, title "a" with content "[1]" gives {"a":[1]}.
            if (title.Equals(string.Empty))
                return content;

            return string.Format("{{\"{0}\":{1}}}", title, content);
        }

        private string GenerateToken(string username, string password)
        {
            // Builds the HTTP Basic credential by Base64-encoding "username:password" as UTF-8.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Concat(username, ":", password)));
        }

        private string GenerateToken()
        {
            if(this.config == null)
                return string.Empty;

            // A stored Token takes priority over the username and password pair.
            if (!string.IsNullOrEmpty(this.config.Token))
                return this.config.Token;

            return GenerateToken(this.config.Username, this.config.Password);
        }

        private string Post(string apiMethod, string jsonContent)
        {
            GetZenviaClient();
            var request = new RestRequest(apiMethod, Method.Post);
            // The string is sent as the JSON body with an explicit application/json content type.
            request.AddJsonBody(jsonContent, "application/json");

            this.logger.WriteEvent("Zenvia - POST Request", $"Method: {request.Resource} - Content: {jsonContent}");

            return GetResponse(request);
        }

        private string Get(string apiMethod, string[] urlParams)
        {
            // The full URL is built here from config.ApiUrl, the method name and each parameter,
            // each separated by a slash. Unlike Post, it reads config directly, so a null config
            // throws here before GetZenviaClient's check.
            var uriBuilder = new StringBuilder(this.config.ApiUrl);
            uriBuilder.AppendFormat("/{0}", apiMethod);

            foreach (var item in urlParams)
            {
                uriBuilder.AppendFormat("/{0}", item);
            }

            var request = new RestRequest(uriBuilder.ToString(), Method.Get);
            // RestSharp 112 sends no Content-Type on a GET without body (106 cleared it with a null header, which 112 rejects).

            this.logger.WriteEvent("Zenvia - GET Request", $"Resource: {request.Resource}");

            return GetResponse(request);
        }

        private RestClient GetZenviaClient()
        {
            // Stops every request early with a Portuguese message when the Zenvia configuration
            // was never filled in.
            if (this.config == null)
                throw new NullReferenceException("As configurações de Zenvia não foram preenchidas.");

            // A new client is built for every request, with JSON headers and the stored Token,
            // or one built from username and password, as the Basic credential.
            var client = new RestClient(this.config.ApiUrl);

            // These default headers apply to every request sent through this client.
            client.AddDefaultHeader("Accept", "application/json");
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", string.Concat("Basic ", GenerateToken()));

            return client;
        }

        private string GetResponse(RestRequest request)
        {
            // The elapsed time is logged together with the raw response body.
            var timer = Stopwatch.StartNew();

            var response = GetZenviaClient().Execute(request);

            timer.Stop();
            this.logger.WriteEvent($"Zenvia - {request.Method.ToString()} Response", $"Method: {request.Resource} - Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            // For a failed call, the Zenvia exception message is taken from the body. It is thrown
            // with the HTTP method, the resource and the numeric status code, for example 401.
            if (response == null || !response.IsSuccessful)
            {
                var exceptionMessage = ParseZenviaException(response.Content);
                this.logger.WriteError(null, string.Format("Zenvia Exception: {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
                throw new System.InvalidOperationException(string.Format("Erro ao obter a resposta da solicitação [{0} > {1} ({2})] -- {3}", request.Method, request.Resource, response != null ? (int)response.StatusCode : -1, exceptionMessage));
            }

            return response.Content;
        }

        private ZenviaMessageStatus ParseZenviaGetMessageStatusResponse(string payload)
        {
            var jResult = JObject.Parse(payload);
            var jMsgStatus = jResult["getSmsStatusResp"];

            // An exception object in the reply takes priority over any status node, and it is
            // reported as Generic_Error with Zenvia_Error detail.
            if (jResult["exception"] != null)
            {
                return new ZenviaMessageStatus()
                {
                    StatusCode = ZenviaStatusCodeEnum.Generic_Error,
                    StatusDescription = ZenviaStatusCodeEnum.Generic_Error.GetEnumDescription(),
                    DetailCode = ZenviaDetailCodeEnum.Zenvia_Error,
                    DetailDescription = string.Format("Erro Zenvia: {0}", jResult["exception"]["message"])
                };
            }

            // A reply with neither an exception nor a getSmsStatusResp node gives null, and
            // callers must handle that.
            if (jMsgStatus == null)
                return null;

            return new ZenviaMessageStatus()
            {
                StatusCode = (ZenviaStatusCodeEnum)int.Parse(jMsgStatus["statusCode"].ToString()),
                StatusDescription = jMsgStatus["statusDescription"].ToString(),
                DetailCode = (ZenviaDetailCodeEnum)int.Parse(jMsgStatus["detailCode"].ToString()),
                DetailDescription = jMsgStatus["detailDescription"].ToString()
            };
        }

        private ZenviaMessageStatus ParseZenviaSendMessageResponse(string payload)
        {
            var jResult = JObject.Parse(payload);
            var jMsgStatus = jResult["sendSmsResponse"];

            if (jResult["exception"] != null)
            {
                return new ZenviaMessageStatus()
                {
                    StatusCode = ZenviaStatusCodeEnum.Generic_Error,
                    StatusDescription = ZenviaStatusCodeEnum.Generic_Error.GetEnumDescription(),
                    DetailCode = ZenviaDetailCodeEnum.Zenvia_Error,
                    DetailDescription = string.Format("Erro Zenvia: {0}", jResult["exception"]["message"])
                };
            }

            // A reply with neither an exception nor a sendSmsResponse node gives null. SendMessage
            // then turns it into Generic_Error without debiting a credit.
            if (jMsgStatus == null)
                return null;

            return new ZenviaMessageStatus()
            {
                StatusCode = (ZenviaStatusCodeEnum)int.Parse(jMsgStatus["statusCode"].ToString()),
                StatusDescription = jMsgStatus["statusDescription"].ToString(),
                DetailCode = (ZenviaDetailCodeEnum)int.Parse(jMsgStatus["detailCode"].ToString()),
                DetailDescription = jMsgStatus["detailDescription"].ToString()
            };
        }

        private string ParseZenviaException(string payload)
        {
            // The body must be valid JSON, because JToken.Parse throws on anything else, such as
            // an HTML error page. In that case GetResponse throws the parse error instead of its
            // own message.
            var jResult = JToken.Parse(payload);
            var jMsgException = jResult["exception"];

            // A JSON body without an exception node gives an empty message in the thrown error.
            if (jMsgException == null)
                return String.Empty;

            return jMsgException["message"].Value<string>();
        }

        private string BuildZenviaSendMessageRequest(ZenviaMessage message)
        {
            var request = new JObject
            {
                ["sendSmsRequest"] = new JObject
                {
                    ["from"] = "",
                    ["to"] = FormatPhoneNumber(message.Target.PhoneNumber) ?? string.Empty,
                    ["schedule"] = message.Schedule.Value.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["msg"] = message.Content ?? string.Empty,
                    ["callbackOption"] = "NONE",
                    ["id"] = Convert.ToString(message.ID),
                    ["aggregateId"] = Convert.ToString(message.SourceKey),
                    ["flashSms"] = false
                }
            };

            return request.ToString(Formatting.None);
        }
    }
}
