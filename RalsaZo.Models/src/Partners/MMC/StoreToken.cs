/*
 * Links a cnpj and cep pair to a token string.
 */
namespace RalsaZo.Models.Partners.MMC
{
    public class StoreToken
    {
        public string cnpj { get; set; }
        public string cep { get; set; }
        public string token { get; set; }
    }
}
