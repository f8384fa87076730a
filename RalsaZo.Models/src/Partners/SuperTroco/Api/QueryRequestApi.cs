/*
 * A query request nested as platinum, then supertroco: QueryRequestApi holds a
 * QueryRequestPlatinum, which holds the QueryRequest fields, so each level must be set or the
 * serialized body carries nulls. Every field is a string. It shares SaleRequest's header and
 * control fields and adds nsupdvconsulta.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class QueryRequestApi
    {
        public QueryRequestPlatinum platinum { get; set; }
    }

    public class QueryRequestPlatinum
    {
        public QueryRequest supertroco { get; set; }
    }

    public class QueryRequest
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
        public string nsupdvconsulta { get; set; }
        public string anterior { get; set; }
        public string generico { get; set; }
        public string pincontrole { get; set; }
        public string mid { get; set; }
    }
}
