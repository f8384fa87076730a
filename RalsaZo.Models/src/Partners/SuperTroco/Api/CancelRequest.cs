namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    ///  Request for cancel specific transaction from User and Partner
    /// </summary>
    public class CancelRequestApi
    {
        /// <summary>
        /// Same wrapper shape as the authentication request.
        /// </summary>
        public CancelRequestPlatinum platinum { get; set; }
    }

    public class CancelRequestPlatinum
    {
        public CancelRequest supertroco { get; set; }
    }

    /// <summary>
    /// Transaction 1005; it refers back to the original sale through nsupdvcancela and
    /// valorsupertrococancela.
    /// </summary>
    public class CancelRequest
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
        public string dispositivo { get; set; }

        /// <summary>
        /// "07"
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
        /// data do equipamento, "10012018"
        /// </summary>
        public string datapdv { get; set; }

        /// <summary>
        /// hora do equipamento, "145230"
        /// </summary>
        public string horapdv { get; set; }

        /// <summary>
        /// número do cupom fiscal da transação que será cancelada, "70080"
        /// </summary>
        public string nsupdvcancela { get; set; }

        /// <summary>
        /// valor da transação que esta sendo cancelada, "0000000001500"
        /// </summary>
        public string valorsupertrococancela { get; set; }

        /// <summary>
        /// Sent as a string with no format given here.
        /// </summary>
        public string anterior { get; set; }

        public string generico { get; set; }

        public string pincontrole { get; set; }

        /// <summary>
        /// id do estabelecimento, Recibo de credenciamento
        /// </summary>
        public string mid { get; set; }
    }
}
