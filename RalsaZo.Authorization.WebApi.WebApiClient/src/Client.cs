/*
 * Wraps an HTTP authorization service behind one blocking method per endpoint, all sharing a
 * single RestClient created from the base URI. Each endpoint method follows the same path: it
 * builds a RestRequest for a fixed resource, fills any path placeholder, copies the shared Headers
 * dictionary onto it, and attaches the request object or query value where the endpoint takes one.
 * It then executes the request, raises RequestExecuted, and turns the response into the
 * deserialized Data, null, or an exception. Any status other than 200 goes to
 * GenerateHttpException, which picks an exception type by status code. Failures inside a call
 * raise RequestFaulted: an HttpBaseException then propagates unchanged, and anything else is
 * wrapped in an InvalidOperationException naming the method, base URL and resource.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.AccessKey;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Domain;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner;
using System;
using System.Net;
using RestSharp;
using System.Diagnostics;
using System.Collections.Generic;
using RalsaZo.Library.Exceptions;
using RalsaZo.Library;
using System.Text.RegularExpressions;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.SignInToken;

namespace RalsaZo.Authorization.WebApi.WebApiClient
{
	/// <summary>
	/// Holds no per-call state of its own; each endpoint method creates its own RestRequest and
	/// Stopwatch locally, so calls share only Headers, RestSharpClient and the two events.
	/// </summary>
	public class Client
	{
		/// <summary>
		/// Set only by the constructor and passed to both events; the wrapped
		/// InvalidOperationException message reads the base from RestSharpClient.Options.BaseUrl
		/// instead.
		/// </summary>
		public Uri BaseUri { get; private set; }
		/// <summary>
		/// One RestClient per Client, reused by every endpoint method; requests carry only relative
		/// resource paths, so they resolve against this client's base URL.
		/// </summary>
		public RestClient RestSharpClient { get; private set; }

		/// <summary>
		/// Copied onto each RestRequest at call time, so entries added or changed later affect only
		/// later calls. Dictionary keys are unique, so each header name comes from this source at
		/// most once per request.
		/// </summary>
		public Dictionary<string, string> Headers { get; private set; } = new Dictionary<string, string>();

		/// <summary>
		/// Binds the client to one base address for its whole life, since BaseUri and
		/// RestSharpClient have private setters and nothing else in the class reassigns them.
		/// </summary>
		public Client(Uri baseUri)
		{
			this.BaseUri = baseUri;
			this.RestSharpClient = new RestClient(baseUri);
		}

		/// <summary>
		/// Posts a CreateSignInTokenRequest to signIn-token. It returns the deserialized body on
		/// 200 and null on a 404 that carries a Message; every other outcome throws.
		/// </summary>
		public CreateSignInTokenResponse SignInTokenCreate(CreateSignInTokenRequest request)
		{
			var method = Method.Post;
			var resource = "signIn-token";

			// Started before the request is built, so the elapsed time passed to both events
			// covers request construction, header copying, execution and deserialization, not just
			// the network exchange.
			var stopwatch = Stopwatch.StartNew();

			// Declared outside the try block so both catch blocks can pass it to RequestFaulted;
			// it is still null there if the RestRequest constructor itself throws.
			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				// The shared headers are added before the body parameters, on every call, with no
				// per-endpoint filtering.
				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				// AddObject turns the request object's properties into request parameters; for
				// this POST they travel in the body rather than the URL.
				restRequest.AddObject(request);

				// RestSharp's Execute reports HTTP error statuses and transport failures inside
				// the returned response instead of throwing, which is why the status is inspected
				// by hand below.
				var response = RestSharpClient.Execute<CreateSignInTokenResponse>(restRequest);

				// Raised for every completed exchange before any status handling, so listeners see
				// error responses too. An exception thrown by a listener lands in the general
				// catch below and is wrapped like any other failure.
				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// A 404 whose body deserialized with a non-empty Message is treated as not found
				// and yields null. Example: a 404 with Message "x" returns null, while a 404 with
				// an empty or unparsable body falls through and ends in HttpNotFoundException.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				// Only 200 counts as success; 201, 204 or any other 2xx status also goes through
				// the error branches and ends in an exception.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					// First choice: the server's own Message from the deserialized body, with the
					// deserialized object attached to the exception.
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						// When the body contains "<body" (matched case-insensitively, so "<BODY"
						// also counts), everything before it is dropped and each tag is removed by
						// the lazy pattern, which stops at the nearest ">" and does not span line
						// breaks. Example: a 502 with "<html><body><h1>Bad
						// Gateway</h1></body></html>" leaves "Bad Gateway".
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						// Each pair of adjacent spaces is removed, not collapsed: three spaces
						// become one and four become none, so words separated by an even run of
						// spaces end up joined.
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						// The raw RestResponse is attached here instead of Data, because no usable
						// Message was deserialized. Continuing the example, the message reads
						// "Erro HttpStatus: 502, Html: Bad Gateway", assuming
						// RemoveNonVisibleCharacters and MaxLength(100) leave that short text as
						// it is.
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						// Last resort when there is neither a Message nor an HTML body: the
						// numeric status plus RestSharp's ErrorMessage. A connection failure
						// reports status 0, which is not OK, so it ends here as HttpBaseException
						// with "Erro HttpStatus: 0" followed by the transport error.
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				// Reached only on 200. Data can still be null here if the body could not be
				// deserialized into the response type.
				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				// Exceptions of type HttpBaseException are reported to RequestFaulted and rethrown
				// with a bare throw, so their type and stack trace reach the caller unchanged.
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				// Any other exception is reported with the original exception, then wrapped; this
				// includes one thrown by a RequestExecuted listener or by building the request.
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				// The message joins the method name, RestClient base URL and resource with a plain
				// slash, e.g. "Erro na chamada: Post <base>/signIn-token -- <inner message>", and
				// keeps the original as InnerException.
				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}


		#region RegisterService

		/// <summary>
		/// Posts a RegisterServiceRequest to accesskey/register-service under the same rules as
		/// SignInTokenCreate. RegisterServiceResponse must expose Message for the 404 and error
		/// checks to compile.
		/// </summary>
		public RegisterServiceResponse AccessKeyRegisterService(RegisterServiceRequest request)
		{
			var method = Method.Post;
			var resource = "accesskey/register-service";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<RegisterServiceResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// This check runs after RequestExecuted, so listeners still observe the 404 even
				// though the caller only receives null.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						// GenerateHttpException always throws here because the status is already
						// known not to be OK, so control never reaches the return below on these
						// paths.
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				// RequestFaulted fires for HTTP-status failures as well, so one failed call raises
				// RequestExecuted first and then RequestFaulted.
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}



		#endregion

		#region Recover

		/// <summary>
		/// Posts a RecoverRequest to accesskey/recover-accesskey and returns RecoverResponse under
		/// the shared status rules.
		/// </summary>
		public RecoverResponse AccessKeyRecoverAccessKey(RecoverRequest request)
		{
			var method = Method.Post;
			var resource = "accesskey/recover-accesskey";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				// The whole request object is sent as parameters; nothing on the client side
				// validates or filters its fields.
				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<RecoverResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						// As in the other endpoints, only text starting at the first "<body"
						// survives, so a page title in the head never reaches the exception
						// message.
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion



		#region AuthenticateService

		/// <summary>
		/// Posts an AuthenticateServiceRequest to token/authenticate-service. This method only
		/// applies the shared status handling to whatever AuthenticateServiceResponse the server
		/// returns.
		/// </summary>
		public AuthenticateServiceResponse TokenAuthenticateService(AuthenticateServiceRequest request)
		{
			var method = Method.Post;
			var resource = "token/authenticate-service";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				// Authentication calls get the same header set as every other endpoint; nothing
				// here adds or removes a header for this endpoint.
				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<AuthenticateServiceResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				// Rethrowing rather than wrapping keeps the status-specific exception type visible
				// to callers that catch by type.
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}



		#endregion

		#region AuthenticateUser

		/// <summary>
		/// Posts an AuthenticateUserRequest to token/authenticate-user. Its response type is also
		/// returned by TokenAuthenticateUserSignInToken.
		/// </summary>
		public AuthenticateUserResponse TokenAuthenticateUser(AuthenticateUserRequest request)
		{
			var method = Method.Post;
			var resource = "token/authenticate-user";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<AuthenticateUserResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

                // A 404 with a Message returns null, so callers must handle two not-found
                // outcomes: a null result, and HttpNotFoundException when the 404 body has no
                // Message.
                if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				// The resource in the message is the literal path, since this endpoint has no
				// placeholder to substitute.
				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion


		#region AuthenticateUserByFacebook

		/// <summary>
		/// Posts an AuthenticateUserByFacebookRequest to token/authenticate-user-by-facebook; the
		/// flow matches TokenAuthenticateUser except for the resource and the types.
		/// </summary>
		public AuthenticateUserByFacebookResponse TokenAuthenticateUserByFacebook(AuthenticateUserByFacebookRequest request)
		{
			var method = Method.Post;
			var resource = "token/authenticate-user-by-facebook";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<AuthenticateUserByFacebookResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// Applies the same null-on-404-with-Message rule, so a null return here is a valid
				// outcome, not a transport failure.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion


		#region AuthenticateUserByBrabedor

		/// <summary>
		/// This gets a user token through the "authenticate-user-by-brabedor" endpoint.
		/// </summary>
		public AuthenticateUserByBrabedorResponse TokenAuthenticateUserByBrabedor(AuthenticateUserByBrabedorRequest request)
		{
			// The same POST flow as the other token endpoints; only the resource path and the
			// request and response types differ.
			var method = Method.Post;
			var resource = "token/authenticate-user-by-brabedor";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<AuthenticateUserByBrabedorResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// AuthenticateUserByBrabedorResponse needs a Message property for this check, like
				// every other response type in the class.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion


		#region AuthenticateUserByGalrator

		/// <summary>
		/// This gets a user token through the "authenticate-user-galrator" endpoint.
		/// </summary>
		public AuthenticateUserGalratorResponse TokenAuthenticateUserGalrator(AuthenticateUserGalratorRequest request)
		{
			// This resource, unlike its sibling endpoints, has no "by-" segment; the string is
			// sent exactly as written and must match the server route.
			var method = Method.Post;
			var resource = "token/authenticate-user-galrator";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				// The deserialization target is AuthenticateUserGalratorResponse; its Data and
				// Message feed the status checks below.
				var response = RestSharpClient.Execute<AuthenticateUserGalratorResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion


		#region AuthenticateUserByGoogle

		/// <summary>
		/// Posts an AuthenticateUserByGoogleRequest to token/authenticate-user-by-google under the
		/// shared status rules.
		/// </summary>
		public AuthenticateUserByGoogleResponse TokenAuthenticateUserByGoogle(AuthenticateUserByGoogleRequest request)
		{
			var method = Method.Post;
			var resource = "token/authenticate-user-by-google";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<AuthenticateUserByGoogleResponse>(restRequest);


				// The stopwatch is read at event time, so the reported figure includes
				// deserializing the body into AuthenticateUserByGoogleResponse.
				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region AuthenticateUserSignInToken

		/// <summary>
		/// Posts an AuthenticateUserSignInTokenRequest to token/authenticate-user-by-signIn-token.
		/// It deserializes into AuthenticateUserResponse, the same type TokenAuthenticateUser
		/// returns, so callers can handle both results alike.
		/// </summary>
		public AuthenticateUserResponse TokenAuthenticateUserSignInToken(AuthenticateUserSignInTokenRequest request)
		{
			var method = Method.Post;
			var resource = "token/authenticate-user-by-signIn-token";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				// The response type is shared, but the resource and request type are specific to
				// this endpoint.
				var response = RestSharpClient.Execute<AuthenticateUserResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region RecoverUserPassword

		/// <summary>
		/// Posts a RecoverUserPasswordRequest to token/recover-user-password and returns
		/// RecoverUserPasswordResponse under the shared status rules.
		/// </summary>
		public RecoverUserPasswordResponse TokenRecoverUserPassword(RecoverUserPasswordRequest request)
		{
			var method = Method.Post;
			var resource = "token/recover-user-password";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<RecoverUserPasswordResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// Null on a 404 with a Message, exactly as in the other endpoints; no
				// endpoint-specific status is treated differently.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region TokenGet

		/// <summary>
		/// Sends a GET to token/{token}. The token becomes a path segment and autoRenew a query
		/// value; there is no request object.
		/// </summary>
		public TokenGetResponse TokenGet(string token, bool? autoRenew)
		{
			var method = Method.Get;
			var resource = "token/{token}";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			// Plain string replacement done before the try block, so the resource reported to
			// events and error messages already contains the token. This line does no escaping,
			// and a null token leaves the path "token/".
			resource = resource.Replace("{token}", token != null ? token.ToString() : "");



			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				// A null autoRenew is sent as "false"; otherwise the value of bool.ToString is
				// lowercased, so true gives "true". The third argument asks RestSharp to encode
				// the value, and for a GET this parameter goes into the query string, e.g.
				// token/abc?autoRenew=true.
				restRequest.AddParameter("autoRenew", autoRenew.HasValue ? autoRenew.ToString().ToLower() : "false", true);

				var response = RestSharpClient.Execute<TokenGetResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				// The deserialized TokenGetResponse supplies Message here, so a 404 carrying one
				// returns null rather than throwing.
				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				// Because resource was substituted earlier, the wrapped message names the concrete
				// path, token included.
				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region TokenLogoff

		/// <summary>
		/// Sends a DELETE to token/logoff/{token}. The only input is the path segment, so the
		/// shared headers are the only thing added to the request.
		/// </summary>
		public LogoffResponse TokenLogoff(string token)
		{
			var method = Method.Delete;
			var resource = "token/logoff/{token}";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			// As in TokenGet, a null token yields "token/logoff/", and the substituted path is
			// what events and the wrapped error message report.
			resource = resource.Replace("{token}", token != null ? token.ToString() : "");



			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				// No AddObject call here, so the DELETE carries no parameters.
				var response = RestSharpClient.Execute<LogoffResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				// Success still means status 200 only; a 204 No Content answer would go through
				// the error branches and throw HttpBaseException.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region ListByEmail

		/// <summary>
		/// Posts a ListByEmailRequest to domain/list-by-email and returns ListByEmailResponse. A
		/// 404 carrying a Message comes back as null rather than as an exception.
		/// </summary>
		public ListByEmailResponse DomainListByEmail(ListByEmailRequest request)
		{
			var method = Method.Post;
			var resource = "domain/list-by-email";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<ListByEmailResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						// Here the deserialized ListByEmailResponse is attached to the exception,
						// so a catcher can inspect the server's own body.
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion


		#region ListByFacebookUser

		/// <summary>
		/// Posts a ListByFacebookUserRequest to domain/list-by-facebook-user under the same rules
		/// as DomainListByEmail.
		/// </summary>
		public ListByFacebookUserResponse DomainListByFacebookUser(ListByFacebookUserRequest request)
		{
			var method = Method.Post;
			var resource = "domain/list-by-facebook-user";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

				restRequest.AddObject(request);

				var response = RestSharpClient.Execute<ListByFacebookUserResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						// The message text comes directly from the server body and is not changed
						// by this class.
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion



		#region #Partner

		/// <summary>
		/// Combines both input styles: partner fills the {partner} path segment and the
		/// SignInRequest supplies the POST parameters, e.g. partner "p1" gives partners/p1/signIn.
		/// </summary>
		public SignInResponse PartnersSignIn(string partner,SignInRequest request)
		{
			var method = Method.Post;
			var resource = "partners/{partner}/signIn";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			// A null partner leaves the path "partners//signIn". The substitution happens before
			// the try block, so nothing in it raises RequestFaulted.
			resource = resource.Replace("{partner}", partner != null ? partner.ToString() : "");



			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

// The body parameters come from the request object only; the partner value appears in the path and
// nowhere else.
restRequest.AddObject(request);

var response = RestSharpClient.Execute<SignInResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

		#region #Partner

		/// <summary>
		/// Posts an InstallPartnerBindRequest to partners/{partner}/install-bind, with the same
		/// path substitution as PartnersSignIn.
		/// </summary>
		public InstallPartnerBindResponse PartnersInstallPartnerBind(string partner,InstallPartnerBindRequest request)
		{
			var method = Method.Post;
			var resource = "partners/{partner}/install-bind";

			var stopwatch = Stopwatch.StartNew();

			RestRequest restRequest = null;

			// The substituted path is also what the events and the wrapped error message report,
			// e.g. partners/p1/install-bind.
			resource = resource.Replace("{partner}", partner != null ? partner.ToString() : "");



			try
			{

				restRequest = new RestRequest(resource, method);

				foreach (var header in Headers)
					restRequest.AddHeader(header.Key, header.Value);

restRequest.AddObject(request);

// The deserialization target is InstallPartnerBindResponse, whose Message drives the 404 and error
// branches below.
var response = RestSharpClient.Execute<InstallPartnerBindResponse>(restRequest);

				if (RequestExecuted != null)
					RequestExecuted(this.BaseUri, resource, restRequest, response, response.StatusCode, stopwatch.ElapsedMilliseconds);

				if (response.StatusCode == HttpStatusCode.NotFound && response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					return null;

				if (response.StatusCode != HttpStatusCode.OK)
				{
					if (response.Data != null && !string.IsNullOrEmpty(response.Data.Message))
					{
						this.GenerateHttpException(response.StatusCode, response.Data.Message, response.Data);
					}
					else if (response.Content != null && response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						var html = Regex.Replace(response.Content.Substring(response.Content.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase)), @"<.*?>", "");
						html = Text.RemoveNonVisibleCharacters(html).Replace("  ", "");
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0}, Html: {1}", (int)response.StatusCode, html.MaxLength(100)), response);
					}
					else
					{
						this.GenerateHttpException(response.StatusCode, string.Format("Erro HttpStatus: {0} {1}", (int)response.StatusCode, response.ErrorMessage), response);
					}
				}

				return response.Data;
			}
			catch (HttpBaseException ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);
				throw;
			}
			catch (Exception ex)
			{
				if (RequestFaulted != null)
					RequestFaulted(this.BaseUri, resource, restRequest, ex, stopwatch.ElapsedMilliseconds);

				throw new InvalidOperationException($"Erro na chamada: {method.ToString()} {RestSharpClient.Options.BaseUrl}/{resource} -- {ex.Message}", ex);
			}

		}

		#endregion

















		#region RequestExecutedEventHandler/RequestFaulted

		/// <summary>
		/// Listeners receive the base URI, the resource path actually requested, the RestRequest
		/// and RestResponse typed as object, the status and the elapsed milliseconds; they must
		/// cast request and response to use them.
		/// </summary>
		public delegate void RequestExecutedEventHandler(Uri baseUri, string resource, object request, object response, System.Net.HttpStatusCode statusCode, long elapsedMilliseconds); //Definition of the delegate

		/// <summary>
		/// Raised synchronously on the calling thread after every completed exchange, whatever the
		/// status; handlers run inside the endpoint's try block, so their exceptions are caught
		/// there.
		/// </summary>
		public event RequestExecutedEventHandler RequestExecuted; //Definition of the event

		/// <summary>
		/// Receives the exception instead of a response; its request argument is null when the
		/// failure happened while constructing the RestRequest.
		/// </summary>
		public delegate void RequestFaultedEventHandler(Uri baseUri, string resource, object request, Exception exception, long elapsedMilliseconds); //Definition of the delegate

		/// <summary>
		/// Raised before the exception leaves the endpoint method, both for HttpBaseException and
		/// for failures later wrapped in InvalidOperationException; the exception passed is the
		/// original, never the wrapper.
		/// </summary>
		public event RequestFaultedEventHandler RequestFaulted; //Definition of the event

		#endregion


		#region HttpExceptions

		/// <summary>
		/// Maps a status to an exception type by checking 404, 400, 401 and 403 in that order,
		/// falling back to HttpBaseException carrying the status. response is whatever the caller
		/// attached, either the deserialized Data or the raw RestResponse. Example: 403 throws
		/// HttpForbiddenException, while 500 and status 0 both throw HttpBaseException.
		/// </summary>
		private void GenerateHttpException(HttpStatusCode statusCode, string errorMessage, object response)
		{
			if (statusCode == HttpStatusCode.NotFound) throw new HttpNotFoundException(errorMessage, response);
			if (statusCode == HttpStatusCode.BadRequest) throw new HttpBadRequestException(errorMessage, response);
			if (statusCode == HttpStatusCode.Unauthorized) throw new HttpUnauthorizedException(errorMessage, response);
			if (statusCode == HttpStatusCode.Forbidden) throw new HttpForbiddenException(errorMessage, response);
			// The OK guard makes the method return without throwing for 200, which the endpoints
			// never pass because they call it only after ruling OK out.
			if (statusCode != HttpStatusCode.OK) throw new HttpBaseException(statusCode, errorMessage, response);
		}

		#endregion

	}
}
