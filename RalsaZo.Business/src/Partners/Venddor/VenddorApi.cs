/*
 * Sends a new-client registration to the Venddor API and turns a failed call into a log entry plus
 * a failed ServiceResult. RequestNewClient serializes the request, posts it and hands any
 * unsuccessful response to BuildErrorMessage. BuildErrorMessage first tries to read the body as
 * ApiError through ExtractPersonRegistrationErrorMessage and otherwise uses a message chosen by
 * status code. buildSingleJson packs the sent body and the received body together as the detail of
 * the failure result.
 */
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System.Reflection;
using System.Text;
using RalsaZo.Erp.Interfaces.Logging;
using System;
using System.Net;

namespace RalsaZo.Business.Partners.Venddor
{
    using Configuration = RalsaZo.Library.Configuration;
    internal class VenddorApi
    {
		/// <summary>
		/// Both settings are read when the instance is built: the URL becomes the RestClient base
		/// address, and the token is sent after "Basic " in the Authorization header.
		/// </summary>
		private readonly string venddorApiUrl = Configuration.GetString("Venddor:ApiUrl", null, true);
		private readonly string venddorApiAccessToken = Configuration.GetString("Venddor:AccessToken", null, true);

		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public VenddorApi(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public ServiceResult<NewClientResponse> RequestNewClient(NewClientRequest newClient)
		{
			// A new RestClient is built on every call, so the default headers below apply only to
			// this request.
			var client = new RestClient(venddorApiUrl);
			client.AddDefaultHeader("Content-Type", "application/json");
			client.AddDefaultHeader("Authorization", "Basic " + venddorApiAccessToken);

			RestRequest restRequest = new RestRequest("users/", Method.Post);

			string content = RalsaZo.Utils.JsonHelper.Serialize(newClient, false, false, false);
			restRequest.AddJsonBody(content, "application/json");

			var restResponse = client.Execute<NewClientResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				logger.WriteError(null, "VENDDOR - RequestNewClient", BuildErrorMessage(restResponse), MethodInfo.GetCurrentMethod());
				// The failure detail holds the exact JSON that was sent next to the raw response
				// body, joined by buildSingleJson.
				return ServiceResult<NewClientResponse>.BuildFail("RequestNewClient faild!",
					buildSingleJson(content, restResponse.Content));
			}
			return ServiceResult<NewClientResponse>.BuildSuccess(restResponse.Data);
		}

		ApiError ExtractPersonRegistrationErrorMessage(RestResponse response)
		{
			if (!string.IsNullOrEmpty(response.Content))
			{
				try
				{
					// Any exception during parsing is swallowed and null is returned, so an
					// unreadable body falls through to the status-code messages in
					// BuildErrorMessage.
					return JsonHelper.Deserialize<ApiError>(response.Content);
				}
				catch { }
			}

			return null;
		}

		string BuildErrorMessage(RestResponse response)
		{
			var apierror = ExtractPersonRegistrationErrorMessage(response);
			if(apierror == null)
            {
				string message = null;
				// For example, a 401 whose body can't be read as ApiError gives "Sem Autorização
				// Status: Unauthorized  Content:" followed by the body.
				switch (response.StatusCode)
				{
					case HttpStatusCode.BadRequest:
						message = "Requisição Inválida";
						break;
					case HttpStatusCode.Unauthorized:
						message = "Sem Autorização";
						break;
					case HttpStatusCode.Forbidden:
						message = "Sem Permissão";
						break;
					case HttpStatusCode.InternalServerError:
						message = "Erro Interno no Servidor";
						break;
					default:
						message = "Erro não esperado";
						break;
				}
				return message + " Status: " + response.StatusCode.ToString() + "  Content:" + response.Content;
			}
			// For example, an ApiError with message "x" and status 422 gives "x  Status422", with
			// no colon.
			return apierror.message + "  Status" + apierror.status;
		}


		/// <summary>
		/// Both strings are inserted as they are, without quoting or escaping. For example, request
		/// {"a":1} and response {"b":2} give "{", then "\"request\":{"a":1}," on the next line,
		/// then "\"response\":{"b":2}}". With both strings blank, the result is just "{" and "}" on
		/// separate lines.
		/// </summary>
		string buildSingleJson(string request, string response)
		{
			var sb = new StringBuilder();
			sb.AppendLine("{");
			if (!string.IsNullOrWhiteSpace(request))
			{
				sb.Append("\"request\":");
				sb.Append(request);
				if (!string.IsNullOrWhiteSpace(response))
				{
					sb.AppendLine(",");
				}
			}

			if (!string.IsNullOrWhiteSpace(response))
			{
				sb.Append("\"response\":");
				sb.Append(response);
			}
			sb.AppendLine("}");
			return sb.ToString();
		}
	}
}
