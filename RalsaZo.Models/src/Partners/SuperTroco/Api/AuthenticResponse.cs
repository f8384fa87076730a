namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    /// Response for authenticate User and Partner
    /// </summary>
    public class AuthenticResponsePlatinum
    {
        /// <summary>
        /// Reads the same two-level nesting as the request, without the platinum level.
        /// </summary>
        public AuthenticResponse supertroco { get; set; }
    }

    /// <summary>
    /// Transaction 1000 reply; codresposta carries the result, not the HTTP status.
    /// </summary>
    public class AuthenticResponse
    {

        /// <summary>
        /// operação executada, 1000
        /// </summary>
        public string transacao { get; set; }

        /// <summary>
        /// versionamento da interface, "91"
        /// </summary>
        public string versaoplat { get; set; }

        /// <summary>
        /// CPNJ no titular
        /// </summary>
        public string cnpj { get; set; }

        /// <summary>
        /// número serial terminal, "123456"
        /// </summary>
        public string dispositivo { get; set; }

        /// <summary>
        /// "01"
        /// </summary>
        public string operacao { get; set; }

        /// <summary>
        /// "01"
        /// </summary>
        public string processamento { get; set; }

        /// <summary>
        /// número serial terminal, "123456"
        /// </summary>
        public string pdv { get; set; }

        /// <summary>
        /// número do cupom fiscal, "0000000"
        /// </summary>
        public string nsupdv { get; set; }

        /// <summary>
        /// data da transação, "10012018"
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// hora da transação, "145230"
        /// </summary>
        public string hora { get; set; }

        /// <summary>
        /// código de autorização
        /// </summary>
        public string autorizacao { get; set; }

        /// <summary>
        /// o ID (NSU) da transação na plataforma do homolog
        /// </summary>
        public string nsuhost { get; set; }

        /// <summary>
        /// NSU do Host
        /// </summary>
        public string nschost { get; set; }

        /// <summary>
        /// código de resposta
        /// </summary>
        public string codresposta { get; set; }

        /// <summary>
        /// descrição do código de resposta
        /// </summary>
        public string desresposta { get; set; }

        /// <summary>
        /// mensagem de erro ou sucesso
        /// </summary>
        public string mensagem { get; set; }

        /// <summary>
        /// campo genérico, "asasas"
        /// </summary>
        public string generico { get; set; }

        /// <summary>
        /// "09092019"
        /// </summary>
        public string datavalid { get; set; }

        /// <summary>
        /// "145230"
        /// </summary>
        public string horavalid { get; set; }

        public string pincontrole { get; set; }

        /// <summary>
        /// id do estabelecimento, Recibo de credenciamento
        /// </summary>
        public string mid { get; set; }
    }
}
