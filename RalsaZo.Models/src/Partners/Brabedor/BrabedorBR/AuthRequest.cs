namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    /// <summary>
    /// Password-grant token request; the client ID is read from configuration at construction.
    /// </summary>
    public class AuthRequest
    {
        public string grant_type { get; set; } = "password";
        public string client_id { get; set; } = RalsaZo.Library.Configuration.GetString("BrabedorBR:ClientId");
        public string username { get; set; }
        public string password { get; set; }
    }
}
