/*
 * Reply to starting registration: a token, email, name, lead id, the URL to complete registration
 * and a mobile flag.
 */
namespace RalsaZo.Models.Register.Api
{
    public class StartResponse : BaseResponse
    {
        public string token { get; set; }
        public string email { get; set; }
        public string name { get; set; }

        public int registerLeadID { get; set; }

        public string urlCompleteRegister { get; set; }

        public bool isMobile { get; set; }
    }
}
