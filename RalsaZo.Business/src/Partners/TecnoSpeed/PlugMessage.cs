/*
 * Sends text and link-button messages through a REST messaging API. The instance id and token are
 * read once from configuration in the constructor and placed in each request path. Phones are
 * reduced to digits and prefixed with "55". SendConversion loads the company and the product
 * matching a lead link, then sends a discount offer with a button to that product's page, logging
 * and swallowing any error.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.TecnoSpeed.PlugMessage;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalsaZo.Business.Partners.TecnoSpeed
{
    using Configuration = RalsaZo.Library.Configuration;
    //https://developer.plugsms.com.br/docs/send-text
    public class PlugMessage
    {
        /// <summary>
        /// Read once in the constructor; changes to configuration take effect only for new
        /// instances.
        /// </summary>
        private readonly string _apiUrl;
        private readonly string _id;
        private readonly string _token;

        public PlugMessage()
        {
            _apiUrl = Configuration.GetString("TecnoSpeed:PlugMessage:ApiUrl");
            _id = Configuration.GetString("TecnoSpeed:PlugMessage:Id");
            _token = Configuration.GetString("TecnoSpeed:PlugMessage:Token");
        }

        public bool SendTextMessage(string phone, string message)
        {
            // Strips the phone to digits and prefixes "55", so " (11) 98765-4321 " becomes
            // "5511987654321".
            var sendTextRequest = new SendTextRequest()
            {
                phone = string.Format("55{0}", Library.Text.GetNumericCharacters(phone.Trim())),
                message = message
            };

            var client = new RestClient(_apiUrl);
            // The credentials go in the URL path, not in headers.
            var request = new RestRequest(String.Format("/instances/{0}/token/{1}/send-text", _id, _token), Method.Post);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter(null, JsonHelper.Serialize(sendTextRequest), ParameterType.RequestBody);

            var response = client.Execute(request);
            // Only the success flag is reported to the caller; the response body is discarded.
            return response.IsSuccessful;
        }

        //https://developer.plugsms.com.br/docs/send-button-message
        //SendButtonActions
        public bool SendButtonActionsMessage(string phone, string message, string label, string url)
        {
            // A single button, built from the given label and url.
            var sendButtonActionsRequest = new SendButtonActionsRequest()
            {
                phone = string.Format("55{0}", Library.Text.GetNumericCharacters(phone.Trim())),
                message = message,
                buttonActions = new List<ButtonAction>()
                {
                    new ButtonAction()
                    {
                        label = label,
                        url = url
                    }
                }
            };

            var client = new RestClient(_apiUrl);
            var request = new RestRequest(String.Format("/instances/{0}/token/{1}/send-button-actions", _id, _token), Method.Post);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter(null, JsonHelper.Serialize(sendButtonActionsRequest), ParameterType.RequestBody);
            var response = client.Execute(request);
            return response.IsSuccessful;
        }

        //https://developer.plugsms.com.br/docs/conversions
        //SendConversion
        public void SendConversion(InstallAttributes installAttributes, ILogger logger, string upstoreLead)
        {
            try
            {
                // Stops silently without a valid install, client id or lead, before any data is
                // loaded.
                if (installAttributes == null || installAttributes.ClientId < 1)
                    return;

                if (String.IsNullOrEmpty(upstoreLead))
                    return;

                var company = new Person.CompanyBusiness(installAttributes, logger).Get(false);
                // A company with neither a phone nor a Whatsapp number is skipped.
                if (company == null || (String.IsNullOrEmpty(company.Phone) && String.IsNullOrEmpty(company.Whatsapp)))
                    return;
                
                // The lead is trimmed and lower-cased into a "#/lead" link. The same link is used
                // for the product lookup and appended to the button URL.
                var link = String.Format("#/{0}", upstoreLead.Trim().ToLower());
                var upstore = new UpStore.UpStoreBusiness(installAttributes, logger).UpStoreGetByLink(link);
                if (upstore == null)
                    return;

                // Whatsapp is preferred and Phone is used only when Whatsapp is empty.
                var phone = String.IsNullOrEmpty(company.Whatsapp) ? company.Phone : company.Whatsapp;
                var url = String.Format("https://{0}.storefront.example/index-fennovio-app.html{1}?cp=WHATS15", installAttributes.Domain.ToLower(), link);
                var enterpriseName = upstore.CompanyTradeName.Trim().ToUpper();
                var message = $"Olá, aqui é a Carla da RalsaZo!\r\n\r\nVi que está avaliando assinar nosso {enterpriseName}, então gostaria de oferecer 15% de desconto em qualquer plano para você já começar a utilizar mais este serviço da RalsaZo.\r\n\r\nSe estiver com alguma dúvida, estou aqui para ajudar!";
                // The send result is ignored, so a failed delivery is neither logged nor retried.
                SendButtonActionsMessage(phone, message, "Ver preços com desconto!", url);
            }
            catch (Exception ex)
            {
                // Any exception, including a null Domain or CompanyTradeName, ends up here and is
                // only logged.
                logger.WriteError(ex, "TecnoSpeed -- PlugMessage -- SendConversion -- Error", null, MethodBase.GetCurrentMethod());
            }
        }
    }
}
