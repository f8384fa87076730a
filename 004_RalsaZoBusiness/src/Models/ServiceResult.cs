namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Outcome of a service call: success with its result, or failure with the error message.
    /// </summary>
    public class ServiceResult<T>
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public T Result { get; set; }

        public static ServiceResult<T> BuildSuccess(T result)
        {
            return new ServiceResult<T> { Success = true, Result = result };
        }

        public static ServiceResult<T> BuildFail(string errorMessage)
        {
            return new ServiceResult<T> { Success = false, ErrorMessage = errorMessage };
        }

        /// <summary>
        /// Passes on the failure of another call, keeping its message.
        /// </summary>
        public static ServiceResult<T> BuildFail<TOther>(ServiceResult<TOther> failed)
        {
            return BuildFail(failed.ErrorMessage);
        }
    }
}
