namespace RalsaZo.Models.Partners.Brabedor.BrabedorCpe
{
    /// <summary>
    /// Client-credentials token request; the client ID is read from configuration at construction.
    /// </summary>
    public class AuthRequest
    {
        public string grant_type { get; set; } = "client_credentials";
        public string client_id { get; set; } = RalsaZo.Library.Configuration.GetString("BrabedorAmei:ClientId");
        public string client_secret { get; set; }
    }
}
