/*
 * Wraps a remote REST API in synchronous methods that each log in, call one endpoint, log the
 * outcome and return the deserialized body. Every public method other than Auth and
 * GetAuthorization first calls Auth with the configured email and password. It then sends the
 * returned access_token as a Bearer Authorization header, so no token is kept between calls and
 * each call makes two HTTP round trips. All requests go through one RestClient built from the
 * configured base URL. Failures are logged with a fresh GUID error reference and, except in
 * RunJobs, raised as a plain Exception carrying that reference; CreateTenants alone tries to
 * recover from a 422.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.DevApi.ApiClientModel;
using RalsaZo.Models.Partners.DevApi.BusinessModel;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Partners.DevApi
{
    /// <summary>
    /// Keeps no per-call state: the three fields are set once in the constructor and only read
    /// afterwards, so each method builds its own request, stopwatch and error reference.
    /// </summary>
    public class DevApiClient
    {

        private readonly RestClient restClient;
        private readonly ILogger logger;
        /// <summary>
        /// Supplies the base URL once, plus the Email and Password that every authenticated method
        /// passes to Auth.
        /// </summary>
        private readonly DevApiConfig devApiConfig;

        /// <summary>
        /// Stores the logger and config and builds the single RestClient; no network call happens
        /// until a method runs.
        /// </summary>
        public DevApiClient(ILogger logger, DevApiConfig devApiConfig)
        {
            this.logger = logger;
            this.devApiConfig = devApiConfig;
            // ApiUrl is read only here, so changing it on the config object after construction
            // does not change where requests go.
            restClient = new RestClient(this.devApiConfig.ApiUrl);
            // Set as a default header so it goes on every request this client sends, including GET
            // requests without a body.
            restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// Posts the serialized credentials to the login resource and returns the deserialized
        /// AuthResponse, whose access_token the other methods wrap with GetAuthorization. It throws
        /// when the response is not successful, which aborts whichever caller needed the token
        /// before that caller's own request is sent.
        /// </summary>
        public AuthResponse Auth(AuthRequest request)
        {
            var resource = "/auth/login";
            // The request is serialized with JsonHelper first and handed to AddJsonBody as a
            // ready-made string.
            var body = JsonHelper.Serialize(request);
            var restRequest = new RestRequest(resource, Method.Post).AddJsonBody(body);
            // Builds the log prefix from the namespace name, the resource and the HTTP method;
            // here it reads "DevApi -- /auth/login -- Post". The other methods build theirs the
            // same way, for example "DevApi -- jobs -- Get".
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            // Only a placeholder is logged for the body, so the credentials do not reach the log.
            logger.WriteEvent($"{logKey} -- Request", "Content: [redacted]");

            // Timing starts after the request is built and logged, so the elapsed milliseconds
            // passed to both log calls cover only the HTTP call and deserialization.
            var stopWatch = Stopwatch.StartNew();
            // Execute<T> returns the raw response together with Data deserialized into
            // AuthResponse; Data is only returned when the call succeeded.
            var response = restClient.Execute<AuthResponse>(restRequest);
            // IsSuccessful is false both for a completed response with a non-2xx status and for a
            // request that failed before any response arrived; ErrorException may hold the cause.
            if (!response.IsSuccessful)
            {
                // A new GUID links the log entry to the thrown message, so someone who sees only
                // the exception text can find the status code and body in the log.
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                // The exception text carries only the reference, not the status or response body.
                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao autenticar usuário -- ErrorRef:{errorRef}");
            }

            // Unlike the success logs in the other methods, this one leaves out the response
            // content, which keeps the access token out of the log.
            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }


        /// <summary>
        /// Gets the automations resource with a fresh token and returns the deserialized result.
        /// </summary>
        public AutomationsResponse ListAutomations()
        {
            // A new login for every call; if it fails, Auth throws its own exception and the
            // automations request is never sent.
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"automations";
            var restRequest = new RestRequest(resource, Method.Get);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            // The header value is "Bearer " followed by the token obtained just above.
            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<AutomationsResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao consultar Automações -- ErrorRef:{errorRef}");
            }

            // Success logs here and in the later methods include the full response body.
            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Reads the repositories of one project; projectID is placed into the path exactly as
        /// given, so an empty string yields "projects//repositories".
        /// </summary>
        public AutomationByProjectID GetAutomationByProjectID(string projectID)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"projects/{projectID}/repositories";
            var restRequest = new RestRequest(resource, Method.Get);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<AutomationByProjectID>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao consultar Automações Pelo ProjectID -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Lists tenants, optionally filtered by name; CreateTenants also calls it when it tries to
        /// recover from a 422.
        /// </summary>
        public TenantsResponse ListTenants(string search)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"tenants";
            var restRequest = new RestRequest(resource, Method.Get);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));
            // A null or empty search adds no query parameter, so the request carries no filter at
            // all rather than an empty one.
            if(!string.IsNullOrEmpty(search))
            {
                restRequest.AddQueryParameter("search", search);
            }

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<TenantsResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Consultar Tenants -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        /// <summary>
        /// Posts a new tenant and returns the created record or, when the server answers 422, an
        /// existing tenant with the same name if one is found.
        /// </summary>
        public ContentTenants CreateTenants(CreateTenantsRequest request)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"tenants";
            var restRequest = new RestRequest(resource, Method.Post);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            var body = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(body);
            // The request body is logged before sending, unlike in Auth.
            logger.WriteEvent($"{logKey} -- Request", $"Content: {body}");

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentTenants>(restRequest);
            if (!response.IsSuccessful)
            {
                // Status 422 is treated as a possible duplicate: tenants are searched by
                // request.name, and a match is returned without logging any error. For example,
                // creating "Acme" while "ACME" exists returns the "ACME" record. If nothing
                // matches, or the status is any other failure, control falls through to the error
                // log and throw below.
                if(response.StatusCode == (HttpStatusCode)422)
                {
                    // ListTenants logs in again and throws on its own failure, in which case its
                    // exception replaces this method's.
                    var tenants = ListTenants(request.name);
                    // The first tenant whose name equals request.name under a case-insensitive
                    // current-culture comparison wins. The null-conditional chain turns a null
                    // result, null content or a null tenant name into no match.
                    var result = tenants?.content?.FirstOrDefault(x => x.name?.Equals(request.name, StringComparison.CurrentCultureIgnoreCase) == true);
                    if (result != null)
                        return result;
                }

                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Criar Tenants -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts the serialized request to tenants/{tenant_id} and returns the tenant the server
        /// sends back.
        /// </summary>
        public ContentTenants UpdateTenants(UpdateTenantsRequest request)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"tenants/{request.tenant_id}";
            var restRequest = new RestRequest(resource, Method.Post);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            var body = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(body);
            logger.WriteEvent($"{logKey} -- Request", $"Content: {body}");

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentTenants>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Atualizar Tenants -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Uses the same tenants/{tenant_id} POST as UpdateTenants; only the body model and the
        /// error message differ, so the effect depends on the fields BlockAccessRequest serializes.
        /// </summary>
        public ContentTenants BlockTenants(BlockAccessRequest request)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"tenants/{request.tenant_id}";
            var restRequest = new RestRequest(resource, Method.Post);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            var body = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(body);
            logger.WriteEvent($"{logKey} -- Request", $"Content: {body}");

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentTenants>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Bloquear Acesso Tenants -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts a new job and returns the created job as ContentJobs.
        /// </summary>
        public ContentJobs CreateJob(JobsRequest request)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"jobs";
            var restRequest = new RestRequest(resource, Method.Post);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";
            // Content-Type is set on the request as well as through the client's default header.
            restRequest.AddHeader("Content-Type", "application/json");

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var body = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(body);
            logger.WriteEvent($"{logKey} -- Request", $"Content: {body}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentJobs>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Criar um novo Job -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Gets all jobs with no filter or paging parameters and returns the deserialized list.
        /// </summary>
        public JobsResponse ListJobs()
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"jobs";
            var restRequest = new RestRequest(resource, Method.Get);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<JobsResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao Buscar todos os Jobs -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        /// <summary>
        /// Starts one run of a job and reports the outcome as a bool instead of throwing. On a
        /// failed response the error is logged with a reference and the method still returns, so
        /// callers must check the result.
        /// </summary>
        public bool RunJobs(string jobID)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"jobs/{jobID}/run";
            var restRequest = new RestRequest(resource, Method.Post);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            // The non-generic Execute is used because only the status code is read, never the
            // body.
            var response = restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // Only status 201 Created yields true: a 200 returns false, a 201 returns true, and a
            // transport failure with status 0 returns false.
            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Sends the job with PUT to jobs/{jobID} and returns the job the server sends back; the ID
        /// comes from the jobID argument, not from the request body.
        /// </summary>
        public ContentJobs UpdateJobs(string jobID, JobsRequest request)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"jobs/{jobID}";
            var restRequest = new RestRequest(resource, Method.Put);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";


            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            // This is the only Serialize call in the class that passes a second argument, false;
            // every other call passes just the request.
            var body = JsonHelper.Serialize(request, false);
            restRequest.AddJsonBody(body);
            logger.WriteEvent($"{logKey} -- Request", $"Content: {body}");

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentJobs>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao atualizar Jobs -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Gets one job by ID and returns it deserialized as ContentJobs.
        /// </summary>
        public ContentJobs GetJobs(string jobID)
        {
            var authResponse = Auth(new AuthRequest(devApiConfig.Email, devApiConfig.Password));

            var resource = $"jobs/{jobID}";
            var restRequest = new RestRequest(resource, Method.Get);
            var logKey = $"{nameof(DevApi)} -- {resource} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Authorization", GetAuthorization(authResponse.access_token));

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<ContentJobs>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logKey} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

                throw new Exception($"{nameof(DevApi)} ApiClient -- Erro ao atualizar Jobs -- ErrorRef:{errorRef}");
            }

            logger.WriteEvent($"{logKey} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }


        /// <summary>
        /// Formats the Authorization header value; a null or empty token gives "Bearer " with
        /// nothing after it.
        /// </summary>
        public string GetAuthorization(string accessToken)
        {
            return $"Bearer {accessToken}";
        }

    }
}
