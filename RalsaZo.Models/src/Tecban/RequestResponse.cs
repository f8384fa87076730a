/*
 * Generic wrapper that pairs a success flag and a message with one typed item.
 */
namespace RalsaZo.Models.Tecban
{
    public class RequestResponse<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Item { get; set; }
    }
}
