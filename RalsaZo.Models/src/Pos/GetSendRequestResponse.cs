/*
 * Returns the built send request as one string.
 */
namespace RalsaZo.Models.Pos
{
    public class GetSendRequestResponse
    {
        public string Request { get; set; }
    }

}
