/*
 * Register API reply with a success flag, a message and error text; BaseGetResponse adds a typed
 * Item payload.
 */
namespace RalsaZo.Models.Register.Api
{
    public class BaseResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorMessage { get; set; }
    }

    public class BaseGetResponse<T> : BaseResponse
    {
        public T Item { get; set; }
    }
}
