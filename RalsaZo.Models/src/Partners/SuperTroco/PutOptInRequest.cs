/*
 * Opt-in update: the request sets a telephone for a user, and the response wraps a success-flag
 * result.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class PutOptInRequest
    {
        public string userIdentifier { get; set; }
      
        public string telephone { get; set; }
    }

    
    public class PutOptInResponse
    {
        public StringResultData data { get; set; }

        public bool success { get; set; }
    }

}
