/*
 * A query reply: QueryResponsePlatinum holds the QueryResponse under supertroco, with no outer
 * wrapper class of the kind the request has. All fields are strings, and the set matches
 * SaleResponse except that it lacks valorsupertroco and qrcode. A field missing from the reply
 * stays null.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class QueryResponsePlatinum
    {
        public QueryResponse supertroco { get; set; }
    }

    public class QueryResponse
    {
        public string transacao { get; set; }
        public string versaoplat { get; set; }
        public string cnpj { get; set; }
        public string dispositivo { get; set; }
        public string operacao { get; set; }
        public string processamento { get; set; }
        public string pdv { get; set; }
        public string nsupdv { get; set; }
        public string data { get; set; }
        public string hora { get; set; }
        public string autorizacao { get; set; }
        public string nsuhost { get; set; }
        public string nschost { get; set; }
        public string codresposta { get; set; }
        public string desresposta { get; set; }
        public string mensagem { get; set; }
        public string generico { get; set; }
        public string cupomImp { get; set; }
    }
}
