/*
 * Sale request and reply shapes that mirror the query types. The request nests SaleRequest inside
 * SaleRequestPlatinum inside SaleRequestApi, and the reply nests SaleResponse inside
 * SaleResponsePlatinum, each under supertroco. SaleRequest repeats QueryRequest's header and
 * control fields except nsupdvconsulta and adds moeda through cpfoperadora. SaleResponse repeats
 * QueryResponse's fields and adds valorsupertroco and qrcode.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class SaleRequestApi
    {
        public SaleRequestPlatinum platinum { get; set; }
    }

    public class SaleRequestPlatinum
    {
        public SaleRequest supertroco { get; set; }
    }

    public class SaleRequest
    {
        public string transacao { get; set; }
        public string versaoplat { get; set; }
        public string cnpj { get; set; }
        public string dispositivo { get; set; }
        public string operacao { get; set; }
        public string processamento { get; set; }
        public string pdv { get; set; }
        public string nsupdv { get; set; }
        public string datapdv { get; set; }
        public string horapdv { get; set; }
        public string moeda { get; set; }
        public string modoentrada { get; set; }
        /// <summary>
        /// Amounts are strings, so the decimal separator and number of digits are whatever the
        /// caller writes; nothing here checks them.
        /// </summary>
        public string valorcompra { get; set; }
        public string meiopagto { get; set; }
        public string valormeiopgto { get; set; }
        public string valorsupertroco { get; set; }
        public string cpfcliente { get; set; }
        public string celularcliente { get; set; }
        public string emailcliente { get; set; }
        public string cpfoperadora { get; set; }
        public string anterior { get; set; }
        public string generico { get; set; }
        public string pincontrole { get; set; }
        public string mid { get; set; }
    }

    public class SaleResponsePlatinum
    {
        public SaleResponse supertroco { get; set; }
    }

    /// <summary>
    /// Has the same fields as PreSaleResponse without consulta, plus qrcode; any field missing from
    /// the reply stays null.
    /// </summary>
    public class SaleResponse
    {
        public string transacao { get; set; }
        public string versaoplat { get; set; }
        public string cnpj { get; set; }
        public string dispositivo { get; set; }
        public string operacao { get; set; }
        public string processamento { get; set; }
        public string pdv { get; set; }
        public string nsupdv { get; set; }
        public string valorsupertroco { get; set; }
        public string data { get; set; }
        public string hora { get; set; }
        public string autorizacao { get; set; }
        public string nsuhost { get; set; }
        public string nschost { get; set; }
        public string codresposta { get; set; }
        public string desresposta { get; set; }
        public string mensagem { get; set; }
        public string generico { get; set; }
        public string cupomimp { get; set; }
        public string qrcode { get; set; }
    }
}
