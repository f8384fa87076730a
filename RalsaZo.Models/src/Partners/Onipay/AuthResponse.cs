namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Authentication response
    /// </summary>
    public class AuthResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>1: Credenciais da requisição ausente ou inválido</para>
        /// <para>2: IdentificadorAplicacao não está cadastrado</para>
        /// <para>3: Senha do Aplicativo está errada</para>
        /// <para>7: Parâmetros incorretos</para>
        /// <para>99: Erro interno</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Response token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// Expiration date and time
        /// </summary>
        public string expireDate { get; set; }
    }
}
