/*
 * Shapes the JSON of Pix charges. CriarCobranca holds the fields for a new charge. Cobranca holds
 * the same fields plus status, txid, revisao, location and the pix payments received. Each payment
 * may list refunds, and each refund has request and settlement times. Erro carries an error code,
 * a message and three detail fields. Property names keep the lowercase wire spelling, so renaming
 * one changes the JSON key it binds to.
 */
using System;

namespace RalsaZo.Models.Partners.Bradesco.Api
{
    public class CriarCobranca
    {
        public Calendario calendario { get; set; }
        public Devedor devedor { get; set; }
        public Valor valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public InfoAdicionais[] infoAdicionais { get; set; }
    }

    public class Cobranca
    {
        public Calendario calendario { get; set; }
        public string status { get; set; }
        public string txid { get; set; }
        public int revisao { get; set; }
        public string location { get; set; }
        public Devedor devedor { get; set; }
        public Valor valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public InfoAdicionais[] infoAdicionais { get; set; }
        public Pix[] pix { get; set; }
    }

    public class Calendario
    {
        public DateTime criacao { get; set; }
        public int expiracao { get; set; }
    }

    public class Devedor
    {
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string nome { get; set; }
    }

    /// <summary>
    /// Amounts are strings here and in Pix and Devolucao. A value such as "10.50" therefore keeps
    /// its exact text and is never rounded as floating point.
    /// </summary>
    public class Valor
    {
        public string original { get; set; }
    }

    public class InfoAdicionais
    {
        public string nome { get; set; }
        public string valor { get; set; }
    }

    public class Pix
    {
        public string endToEndId { get; set; }
        public string txId { get; set; }
        public string valor { get; set; }
        public DateTime horario { get; set; }
        public Pagador pagador { get; set; }
        public string infoPagador { get; set; }
        public Devolucao[] devolucoes { get; set; }
    }

    public class Pagador
    {
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string nome { get; set; }
    }

    public class Devolucao
    {
        public string id { get; set; }
        public string rtrId { get; set; }
        public string valor { get; set; }
        public Horario horario { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Unlike Pix.horario and Calendario.criacao, these two times stay strings and are not parsed
    /// as DateTime.
    /// </summary>
    public class Horario
    {
        public string solicitacao { get; set; }
        public string liquidacao { get; set; }
    }

    public class Erro
    {
        public string codigoErro { get; set; }
        public string mensagem { get; set; }
        public ErroDetalhes detalhes { get; set; }
    }

    public class ErroDetalhes
    {
        public string additionalProp1 { get; set; }
        public string additionalProp2 { get; set; }
        public string additionalProp3 { get; set; }
    }
}
