/*
 * Base shape for register replies: a success flag, a message and an error message.
 */
namespace RalsaZo.Models.Register
{
    public class BaseResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorMessage { get; set; }
    }
}
