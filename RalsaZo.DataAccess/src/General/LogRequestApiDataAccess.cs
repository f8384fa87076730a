/*
 * Logs an API request error into the FrontOffice database through LogRequestApiErrorInsert. The
 * install ID is taken from the error object. The injected InstallAttributes is not read here. Only
 * non-empty optional fields become parameters.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    public class LogRequestApiDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public LogRequestApiDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The ID, install and application are always sent. Every other field is added only when it
        /// holds a value.
        /// </summary>
        public void InsertErrorLog(LogRequestApiError error)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("logRequestApiErrorID", error.LogRequestApiErrorID);
            parameters.Add("installID", error.InstallID);
            parameters.Add("applicationID", error.ApplicationID);

            // A null nullable field, or a null or empty string, adds no parameter at all. Leaving
            // it out is different from sending an explicit null.
            if (error.UserID != null)
            {
                parameters.Add("userID", error.UserID);
            }
            if (!string.IsNullOrEmpty(error.Url))
            {
                parameters.Add("url", error.Url);
            }
            if (!string.IsNullOrEmpty(error.Ip))
            {
                parameters.Add("ip", error.Ip);
            }
            if (!string.IsNullOrEmpty(error.Browser))
            {
                parameters.Add("browser", error.Browser);
            }
            if (error.StatusCode != null)
            {
                parameters.Add("statusCode", error.StatusCode);
            }
            if (error.ElapsedTime != null)
            {
                parameters.Add("elapsedTime", error.ElapsedTime);
            }
            if (error.RequestLength != null)
            {
                parameters.Add("requestLength", error.RequestLength);
            }
            if (!string.IsNullOrEmpty(error.ErrorMessage))
            {
                // The message is passed through MaxLength(2000) before it is sent.
                parameters.Add("errorMessage", error.ErrorMessage.MaxLength(2000));
            }

            // This overload names DatabaseEnum.FrontOffice, whereas the other data-access calls in
            // these files name no database.
            Database.Execute(DatabaseEnum.FrontOffice, "LogRequestApiErrorInsert", parameters, this.logger, 180);
        }
    }
}
