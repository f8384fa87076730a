/*
 * Wraps the Vindi /v1 endpoints for the current merchant, merchant users, roles and the current
 * user, using the class's shared restClient and logger. Every method follows the same steps: it
 * builds the path and a RestRequest, composes a log title such as "Vindi -- /v1/merchants/current
 * -- Get", starts a timer, executes the request, and logs either an error carrying a fresh
 * reference GUID or an OK event with the status and body. Both paths return the deserialized Data,
 * so the return value alone carries no separate failure flag.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Vindi;
using RalsaZo.Models.Partners.Vindi.ViewModels;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;

namespace RalsaZo.Business.Partners.Vindi
{
	public partial class VindiApiClient
	{
		public MerchantResponse MerchantCurrent()
		{
			string url = string.Format("/v1/merchants/current");
			RestRequest restRequest = new RestRequest(url, Method.Get);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			// The timer starts just before Execute, so the logged milliseconds cover only the HTTP
			// call and deserialization.
			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				// The same GUID goes into both the log title and its details, so the two can be
				// matched when searching the logs.
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				// The failure path also returns Data. The caller gets no exception or status from
				// this method; the ErrorRef in the log is what links a failure to its details.
				return restResponse.Data;
			}
			// The OK log records the whole response body as well as the status code.
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// Posts a new merchant user. The serialized body is logged before the call, so it is on
		/// record even when the request fails.
		/// </summary>
		public MerchantUserResponse MerchantUserCreate(MerchantUser request)
		{
			string url = string.Format("/v1/merchant_users");
			RestRequest restRequest = new RestRequest(url, Method.Post);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			string content = JsonHelper.Serialize(request, true, false, false);

			// The same content string is both sent and logged, so the "Request" log shows the
			// exact body that was posted.
			restRequest.AddJsonBody(content, "application/json");

			logger.WriteEvent(message + " -- Request", "Content: " + content);

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// request must not be null, because its query is read directly. A null or empty query adds
		/// no parameter, so the call becomes a plain GET /v1/merchant_users.
		/// </summary>
		public MerchantUserListResponse MerchantUserList(MerchantUserListRequest request)
		{
			string url = string.Format("/v1/merchant_users");
			RestRequest restRequest = new RestRequest(url, Method.Get);

			//Pega a Query se for diferente de null ou vazio..
			if (!string.IsNullOrEmpty(request.query))
			{
				// The query is only URL-encoded by RestSharp, so characters like & or < reach the
				// server as typed, for example "a&b" stays "a&b" after URL decoding.
				restRequest.AddQueryParameter("query", request.query, encode: true);
			}

			// The title uses only the path, so the query text does not appear in the log title.
			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserListResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// The id taken from the request builds the path, for example 42 gives
		/// "/v1/merchant_users/42". The whole object, id included, is also sent as the PUT body.
		/// </summary>
		public MerchantUserResponse MerchantUserUpdate(MerchantUser request)
		{
			string url = string.Format("/v1/merchant_users/{0}", request.id.ToString());
			RestRequest restRequest = new RestRequest(url, Method.Put);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			string content = JsonHelper.Serialize(request, true, false, false);

			restRequest.AddJsonBody(content, "application/json");

			// The body is logged before the timer starts, so logging time is not counted in the
			// elapsed milliseconds.
			logger.WriteEvent(message + " -- Request", "Content: " + content);

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// Sends DELETE to the same path as MerchantUserGet and reads the reply as a
		/// MerchantUserResponse.
		/// </summary>
		public MerchantUserResponse MerchantUserDelete(int merchantUserID)
		{
			string url = string.Format("/v1/merchant_users/{0}", merchantUserID.ToString());
			RestRequest restRequest = new RestRequest(url, Method.Delete);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// GET on the merchant user path, for example id 7 gives "/v1/merchant_users/7". It shares
		/// the path with MerchantUserDelete, and only the method differs.
		/// </summary>
		public MerchantUserResponse MerchantUserGet(int merchantUserID)
		{
			string url = string.Format("/v1/merchant_users/{0}", merchantUserID.ToString());
			RestRequest restRequest = new RestRequest(url, Method.Get);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// POSTs with no body to the reactivate path under the user's id, for example
		/// "/v1/merchant_users/7/reactivate".
		/// </summary>
		public MerchantUserResponse MerchantUserReactivate(int merchantUserID)
		{
			string url = string.Format("/v1/merchant_users/{0}/reactivate", merchantUserID.ToString());
			RestRequest restRequest = new RestRequest(url, Method.Post);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<MerchantUserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// Uses the same optional query handling as MerchantUserList, but against /v1/roles. A null
		/// request throws when its query is read.
		/// </summary>
		public RoleListResponse RoleList(RoleListRequest request)
		{
			string url = string.Format("/v1/roles");
			RestRequest restRequest = new RestRequest(url, Method.Get);

			//Pega a Query se for diferente de null ou vazio..
			if (!string.IsNullOrEmpty(request.query))
			{
				restRequest.AddQueryParameter("query", request.query, encode: true);
			}

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<RoleListResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}

		/// <summary>
		/// A GET to /v1/users/current with no parameters or body. Its logging and return are
		/// identical to MerchantCurrent.
		/// </summary>
		public UserResponse UserCurrent()
		{
			string url = string.Format("/v1/users/current");
			RestRequest restRequest = new RestRequest(url, Method.Get);

			string message = string.Format("Vindi -- {0} -- {1}", url, restRequest.Method.ToString());

			Stopwatch timer = Stopwatch.StartNew();

			var restResponse = restClient.Execute<UserResponse>(restRequest);
			if (!restResponse.IsSuccessful)
			{
				var errorRef = Guid.NewGuid().ToString();
				logger.WriteError(restResponse.ErrorException, message + " -- ErrorRef:" + errorRef,
					string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}",
						errorRef, restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
				return restResponse.Data;
			}
			logger.WriteEvent(message + " -- OK",
				string.Format("StatusCode: {0}; Content: {1}",
					restResponse.StatusCode, restResponse.Content),
					MethodInfo.GetCurrentMethod(), timer.ElapsedMilliseconds);
			return restResponse.Data;
		}
	}
}
