namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    /// <summary>
    /// Request for PreSale for Coupon Application to User and Partner
    /// </summary>
    public class PreSaleRequestApi
    {
        public PreSaleRequestPlatinum platinum { get; set; }
    }

    public class PreSaleRequestPlatinum
    {
        public PreSaleRequest supertroco { get; set; }
    }

    /// <summary>
    /// Transaction 1001; money fields are zero-padded cents strings.
    /// </summary>
    public class PreSaleRequest
    {
        /// <summary>
        /// operação executada, 1001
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
        /// data do equipamento, "10012018"
        /// </summary>
        public string datapdv { get; set; }

        /// <summary>
        /// hora do equipamento, "145230"
        /// </summary>
        public string horapdv { get; set; }

        /// <summary>
        /// "986"
        /// </summary>
        public string moeda { get; set; }

        /// <summary>
        /// "01"
        /// </summary>
        public string modoentrada { get; set; }

        /// <summary>
        /// 15.00, "0000000001500"
        /// </summary>
        public string valorcompra { get; set; }

        /// <summary>
        /// "01"
        /// </summary>
        public string meiopagto { get; set; }

        /// <summary>
        /// valor do cupom, "0000000001500"
        /// </summary>
        public string valormeiopgto { get; set; }

        /// <summary>
        /// valor do supertroco, "0000000000100"
        /// </summary>
        public string valorsupertroco { get; set; }

        /// <summary>
        /// número do CPF do cliente
        /// </summary>
        public string cpfcliente { get; set; }

        /// <summary>
        /// número do celular do cliente
        /// </summary>
        public string celularcliente { get; set; }

        /// <summary>
        /// email do cliente, "email@dominio.com"
        /// </summary>
        public string emailcliente { get; set; }

        /// <summary>
        /// CPF da operadora, "5555555555"
        /// </summary>
        public string cpfoperadora { get; set; }

        /// <summary>
        /// anterior is sent as a string with no format given here.
        /// </summary>
        public string anterior { get; set; }

        /// <summary>
        /// "atendido pelo Maria"
        /// </summary>
        public string generico { get; set; }

        public string pincontrole { get; set; }

        /// <summary>
        /// id do estabelecimento, Recibo de credenciamento
        /// </summary>
        public string mid { get; set; }
    }

    /// <summary>
    /// Only the response wrapper; the PreSaleResponse body is defined elsewhere.
    /// </summary>
    public class PreSaleResponsePlatinum
    {
        public PreSaleResponse supertroco { get; set; }
    }
}
