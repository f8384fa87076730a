/*
 * Token request fields with snake_case names, plus client_Id in mixed case.
 */
namespace RalsaZo.Models.Partners.Aberto
{
    public class GenerateTokenRequest
    {
        public string client_secret { get; set; }
        public string client_Id { get; set; }
        public string grant_type { get; set; }
        public string scope { get; set; }
    }
}
