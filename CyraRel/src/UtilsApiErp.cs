/*
 * Wraps three web API calls to the CyraRel endpoints under the base URL from
 * UtilsDesktop.GetWebApiUrl. GetServerConfig and SaveDesktopLog wrap their parameter in a private
 * request class, post it as JSON through Utils.JsonWebClient and read back a typed response.
 * ErrorReport instead sends the JSON in the query string and can upload a log file. Every call
 * checks the response's success flag, logs any failure and rethrows it as an
 * InvalidOperationException whose message carries the URL.
 */
using RalsaZo.Models.CyraRel;
using System;
using System.Text;

namespace CyraRel
{
    public static class UtilsApiErp
    {
        public static ServerConfig GetServerConfig(ServerConfigParameter parameter)
        {
            // Declared before the try so the catch can put the URL in its message; if building the
            // Uri fails it is still null and the message ends with an empty url.
            Uri uri = null;
            // Read outside the try, so a failure here reaches the caller unlogged and unwrapped.
            Models.AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            try
            {
                uri = new Uri(UtilsDesktop.GetWebApiUrl() + "/CyraRel/GetServerConfig");

                var request = new GetServerConfigRequest(parameter);
                var webClient = new Utils.JsonWebClient();
                webClient.UserAgent = appGlobalConfiguration.APPLICATION_TITLE;
                // 180000 ms is a three-minute timeout.
                webClient.TimeOutMilliseconds = 180000;
                var response = webClient.PostObjReturnObject<GetServerConfigResponse>(uri, request);
                // A reply that arrives but reports failure is thrown here and caught below, so it
                // gets the same logging and wrapping as a transport error.
                if(!response.success)
                    throw new InvalidOperationException($"Request Error -- {response.errorMessage}");

                // Item is the ServerConfig carried by GetServerConfigResponse.
                return response.Item;
            }
            catch (Exception ex)
            {
                var message = $"Erro ao obter a configuração do CyraRel no servidor -- {ex.Message} -- url: {uri}";
                Utils.Log.WriteError(message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                // Only the message is passed on; the original exception goes to the log but is not
                // attached as InnerException.
                throw new InvalidOperationException(message);
            }
        }

        public static void SaveDesktopLog(SaveDesktopLogParameter parameter)
        {
            Uri uri = null;
            Models.AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            try
            {
                uri = new Uri($"{UtilsDesktop.GetWebApiUrl()}/CyraRel/SaveDesktopLog");

                var request = new SaveDesktopLogRequest(parameter);
                var webClient = new Utils.JsonWebClient();
                webClient.UserAgent = appGlobalConfiguration.APPLICATION_TITLE;
                webClient.TimeOutMilliseconds = 180000;
                var response = webClient.PostObjReturnObject<SaveDesktopLogResponse>(uri, request);
                if(!response.success)
                    throw new InvalidOperationException($"Request Error -- {response.errorMessage}");
            }
            catch (Exception ex)
            {
                // Same wrapping as GetServerConfig; callers see only this message, which includes
                // the URL.
                var message = $"Erro ao gravar evento do CyraRel no ERP -- {ex.Message} -- url: {uri}";
                Utils.Log.WriteError(message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                throw new InvalidOperationException(message);
            }
        }

        public static void ErrorReport(ErrorReportParameter parameter, string pathLogFile)
        {
            Uri uri = null;
            try
            {
                uri = new Uri($"{UtilsDesktop.GetWebApiUrl()}/CyraRel/ErrorReport");

                var request = new ErrorReportRequest(parameter);
                // The JSON is built here by hand because this call uses System.Net.WebClient. It
                // travels URL-encoded in the query string under the name request rather than in
                // the body.
                var strRequest = RalsaZo.Utils.JsonHelper.Serialize(request, false, false, false);
                string result;
                using(var client = new System.Net.WebClient())
                {
                    var reqparm = new System.Collections.Specialized.NameValueCollection();
                    reqparm.Add("request", System.Web.HttpUtility.UrlEncode(strRequest));
                    client.QueryString = reqparm;
                    client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=UTF-8";
                    // With a log path, UploadFile posts the file and returns the raw reply bytes,
                    // decoded here as UTF-8; without one, an empty string is posted and the reply
                    // comes back as text.
                    if (!string.IsNullOrEmpty(pathLogFile))
                    {
                        var responsebytes = client.UploadFile(uri, pathLogFile);
                        result = Encoding.UTF8.GetString(responsebytes);
                    }
                    else
                    {
                        result = client.UploadString(uri, "");
                    };
                }
                // Both branches leave the reply text in result, which is parsed here for the same
                // success check as the other calls.
                var response = RalsaZo.Utils.JsonHelper.Deserialize<ErrorReportResponse>(result);
                if(!response.success)
                    throw new InvalidOperationException($"Request Error -- {response.errorMessage}");
            }
            catch (Exception ex)
            {
                var message = $"Erro ao enviar report de erro -- {ex.Message} -- url: {uri}";
                Utils.Log.WriteError(message, ex, System.Reflection.MethodBase.GetCurrentMethod(), null);
                throw new InvalidOperationException(message);
            }
        }

        #region Classes

        /// <summary>
        /// Request envelopes derive from Models.BaseRequest and carry the caller's parameter in
        /// Item; the response classes derive from Models.BaseResponse, which supplies the success
        /// and errorMessage members read above.
        /// </summary>
        private class GetServerConfigRequest : Models.BaseRequest
        {
            public ServerConfigParameter Item { get; set; }

            public GetServerConfigRequest(ServerConfigParameter item)
            {
                Item = item;
            }
        }

        /// <summary>
        /// Item receives the server configuration returned by GetServerConfig.
        /// </summary>
        private class GetServerConfigResponse : Models.BaseResponse
        {
            public ServerConfig Item { get; set; }

            public GetServerConfigResponse()
            {

            }
        }

        private class SaveDesktopLogRequest : Models.BaseRequest
        {
            public SaveDesktopLogParameter Item { get; set; }

            public SaveDesktopLogRequest(SaveDesktopLogParameter item)
            {
                Item = item;
            }
        }

        /// <summary>
        /// Adds nothing to BaseResponse; only the success flag and error message are read.
        /// </summary>
        private class SaveDesktopLogResponse : Models.BaseResponse
        {
            public SaveDesktopLogResponse()
            {

            }
        }

        private class ErrorReportRequest : Models.BaseRequest
        {
            public ErrorReportParameter Item { get; set; }

            public ErrorReportRequest(ErrorReportParameter item)
            {
                Item = item;
            }
        }

        private class ErrorReportResponse : Models.BaseResponse
        {
            public ErrorReportResponse()
            {

            }
        }

        #endregion
    }
}
