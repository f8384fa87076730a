/*
 * Response identifying a generated billing file and its sponsor.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{  
    public class BillingFilePostResponse
    {
        public string fileId { get; set; }

        public string sponsorId { get; set; }
    }
}
