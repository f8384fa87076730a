using System;

namespace RalsaZo.Models.Partners.Iti
{
    /// <summary>
    /// Connection settings and cached access token for the bank wallet API.
    /// </summary>
    public class ItiAccount
    {
        /// <summary>
        /// Url de HomoLogação da Itaú.
        /// </summary>
        public string SandboxUrl { get; set; }
        /// <summary>
        /// Token de segurança para efetuar a comunicação com os serviços Itaú.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// URL de HomoLogação para buscar o AccessToken.
        /// </summary>
        public string OAuthKeyURL { get; set; }
        /// <summary>
        /// Identificador da loja na Itaú
        /// </summary>
        public string ClientID { get; set; }
        /// <summary>
        /// Chave Identificadora da loja.
        /// </summary>
        public string ClientSecret { get; set; }
        /// <summary>
        /// Chave Simétrica de encriptação.
        /// </summary>
        public string Certificate { get; set; }
        /// <summary>
        /// Cliente da Itaú que recebe o valor dos pedidos feitos.
        /// </summary>
        public ClientAccount ClientAccount { get; set; }

        /// <summary>
        /// Data/hora que o Token foi retornado da API.
        /// </summary>
        public DateTime DateToken { get; set; }

        /// <summary>
        /// Indica que o token da Itaú expirou.
        /// </summary>
        public bool TokenExpired => DateToken.AddMinutes(4) < DateTime.Now;
    }
}
