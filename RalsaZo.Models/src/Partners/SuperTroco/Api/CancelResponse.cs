namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    /// Response for cancel specific transaction from User and Partner
    /// </summary>
    public class CancelResponsePlatinum
    {
        public CancelResponse supertroco { get; set; }
    }

    /// <summary>
    /// Returns no dispositivo, unlike the AuthenticResponse.
    /// </summary>
    public class CancelResponse
    {
        /// <summary>
        /// operação executada, 1005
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
        /// hora da transação, "045230"
        /// </summary>
        public string hora { get; set; }

        /// <summary>
        /// número do cupom fiscal
        /// </summary>
        public string nsupdvcancela { get; set; }


        /// <summary>
        /// valor da transação que foi cancelada
        /// </summary>
        public string valorsupertrococancela { get; set; }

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
        /// campo genérico, "Atendido pelo João"
        /// </summary>
        public string generico { get; set; }

        /// <summary>
        /// The printed coupon and QR code text come back as strings.
        /// </summary>
        public string cupomImp { get; set; }

        public string qrcode { get; set; }
    }
}
