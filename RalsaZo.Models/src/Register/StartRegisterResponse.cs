/*
 * Extends BaseResponse with a token, email, name, lead ID, a URL for completing registration and a
 * mobile flag.
 */
namespace RalsaZo.Models.Register
{
    public class StartRegisterResponse : BaseResponse
    {        
        public string token { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public int registerLeadID { get; set; }
        public string urlCompleteRegister { get; set; }
        public bool isMobile { get; set; }
    }
}
