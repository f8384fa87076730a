/*
 * Row records for a pipe-delimited partner file. R01 and R02 each render themselves with GetRow,
 * and R02 also holds lists of R03, R04 and R05 records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Valrolio
{
    public class R01
    {
        public string TIPO_REGISTRO { get; set; }
        public string DATA_MOVIMENTO { get; set; }
        public string CONTAS { get; set; }
        public string CLIENTES { get; set; }
        public string VENDA_BRUTA { get; set; }
        public string CANCELAMENTOS { get; set; }
        public string DESCONTOS { get; set; }
        public string TAXAS_ADICIONAIS { get; set; }
        public string PAGAMENTOS { get; set; }
        /// <summary>
        /// Writes the fields in declaration order between pipes, with one leading and one trailing
        /// pipe. In the five amount fields every dot becomes a comma, so a VENDA_BRUTA of "1234.50"
        /// becomes "1234,50". Those amount fields must not be null, because Replace is called on
        /// them, while a null plain field prints as empty.
        /// </summary>
        public string GetRow() => $"|{TIPO_REGISTRO}|{DATA_MOVIMENTO}|{CONTAS}|{CLIENTES}|{VENDA_BRUTA.Replace(".", ",")}|{CANCELAMENTOS.Replace(".", ",")}|{DESCONTOS.Replace(".", ",")}|{TAXAS_ADICIONAIS.Replace(".", ",")}|{PAGAMENTOS.Replace(".", ",")}|";
    }

    public class R02
    {
        public string TIPO_REGISTRO { get; set; }
        public string COD_EMPREGADO { get; set; }
        public string NOME_EMPREGADO { get; set; }
        public string CONTA { get; set; }
        public string MESA { get; set; }
        public string HORARIO_ABERTURA { get; set; }
        public string HORARIO_FECHAMENTO { get; set; }
        public string PARTE_DIA { get; set; }
        public string TOTAL_CONTA { get; set; }
        public string TOTAL_TAXAS_ADICIONAIS { get; set; }
        public string QTDE_CLIENTES { get; set; }
        public string CENTRO_RENDA { get; set; }
        /// <summary>
        /// Uses the same layout, but only TOTAL_CONTA and TOTAL_TAXAS_ADICIONAIS get the
        /// dot-to-comma swap, and none of the child lists is part of the row.
        /// </summary>
        public string GetRow() => $"|{TIPO_REGISTRO}|{COD_EMPREGADO}|{NOME_EMPREGADO}|{CONTA}|{MESA}|{HORARIO_ABERTURA}|{HORARIO_FECHAMENTO}|{PARTE_DIA}|{TOTAL_CONTA.Replace(".", ",")}|{TOTAL_TAXAS_ADICIONAIS.Replace(".", ",")}|{QTDE_CLIENTES}|{CENTRO_RENDA}|";
        public List<R03> r03s { get; set; }
        public List<R04> r04s { get; set; }
        public List<R05> r05s { get; set; }
    }
}
