namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    /// Request for authenticate User and Partner
    /// </summary>
    public class AuthenticRequestApi
    {
        /// <summary>
        /// The wrapper nesting platinum then supertroco gives the JSON shape; flattening it changes
        /// the payload.
        /// </summary>
        public AuthenticRequestPlatinum platinum { get; set; }
    }

    public class AuthenticRequestPlatinum
    {
        public AuthenticRequest supertroco { get; set; }
    }

    /// <summary>
    /// Every field is a string, so fixed widths such as "145230" must be padded by the caller.
    /// </summary>
    public class AuthenticRequest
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
        /// Código do tipo de cartão a ser consultado, Exemplo: "00"
        /// </summary>
        public string operacao { get; set; }

        /// <summary>
        /// Código do tipo de cartão a ser consultado, Exemplo: "00"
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
        /// data do equipamento, "10012018"
        /// </summary>
        public string datapdv { get; set; }

        /// <summary>
        /// hora do equipamento, "145230"
        /// </summary>
        public string horapdv { get; set; }

        /// <summary>
        /// Free text, as shown in the response samples.
        /// </summary>
        public string generico { get; set; }

        public string pincontrole { get; set; }

        /// <summary>
        /// id do estabelecimento: Recibo de credenciamento
        /// </summary>
        public string mid { get; set; }
    }
}
