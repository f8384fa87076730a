using System;

namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Outcome of a service call without a result: success (with an optional message) or failure
    /// with the error message; Json keeps what was exchanged with the partner, Exception the error.
    /// </summary>
    public class ServiceResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
        public string Json { get; set; }
        public Exception Exception { get; set; }

        public ServiceResult() { }

        /// <summary>
        /// Passes on the outcome of another call.
        /// </summary>
        public ServiceResult(ServiceResult other)
        {
            Success = other.Success;
            ErrorMessage = other.ErrorMessage;
            Message = other.Message;
            Json = other.Json;
            Exception = other.Exception;
        }

        public static ServiceResult BuildSuccess()
        {
            return new ServiceResult { Success = true };
        }

        public static ServiceResult BuildSuccess(string message, string json)
        {
            return new ServiceResult { Success = true, Message = message, Json = json };
        }

        public static ServiceResult BuildFail(string errorMessage)
        {
            return new ServiceResult { Success = false, ErrorMessage = errorMessage };
        }

        public static ServiceResult BuildFail(string errorMessage, string json)
        {
            return new ServiceResult { Success = false, ErrorMessage = errorMessage, Json = json };
        }

        public static ServiceResult BuildFail(string errorMessage, Exception exception)
        {
            return new ServiceResult { Success = false, ErrorMessage = errorMessage, Exception = exception };
        }
    }

    /// <summary>
    /// Outcome of a service call: success with its result, or failure with the error message.
    /// </summary>
    public class ServiceResult<T> : ServiceResult
    {
        public T Result { get; set; }

        public static ServiceResult<T> BuildSuccess(T result)
        {
            return new ServiceResult<T> { Success = true, Result = result };
        }

        public static ServiceResult<T> BuildSuccess(T result, string json)
        {
            return new ServiceResult<T> { Success = true, Result = result, Json = json };
        }

        public static new ServiceResult<T> BuildFail(string errorMessage)
        {
            return new ServiceResult<T> { Success = false, ErrorMessage = errorMessage };
        }

        public static new ServiceResult<T> BuildFail(string errorMessage, string json)
        {
            return new ServiceResult<T> { Success = false, ErrorMessage = errorMessage, Json = json };
        }

        public static new ServiceResult<T> BuildFail(string errorMessage, Exception exception)
        {
            return new ServiceResult<T> { Success = false, ErrorMessage = errorMessage, Exception = exception };
        }

        /// <summary>
        /// Passes on the failure of another call, keeping its message.
        /// </summary>
        public static ServiceResult<T> BuildFail(ServiceResult failed)
        {
            return BuildFail(failed.ErrorMessage);
        }
    }
}
