/*
 * Builds a pipe-delimited financial file. FinancialFile.GetFile writes one FR01 row first, then
 * one FR02 row per entry in r02s, and then an FR99 row last, each through its own GetRow.
 * CompanyConfig holds settings for each company.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RalsaZo.Models.Partners.Valrolio
{
    public class CompanyConfig
    {
        public string Entity { get; set; }
        public string CNPJ { get; set; }
        public string RevenueAccount { get; set; }
        public bool SendNFce { get; set; }
    }

    public class FR01
    {
        public string TIPO_REGISTRO { get; set; }
        public string DATA_MOVIMENTO { get; set; }
        public string PAGAMENTOS { get; set; }
        public string DATA_FINAL { get; set; }
        public string ASSINATURA { get; set; }

        /// <summary>
        /// Only PAGAMENTOS has its dots turned into commas.
        /// </summary>
        public string GetRow() => $"|{TIPO_REGISTRO}|{DATA_MOVIMENTO}|{PAGAMENTOS.Replace(".", ",")}|{DATA_FINAL}|{ASSINATURA}|";
    }

    public class FR02
    {
        public string TIPO_REGISTRO { get; set; }
        public string NOME_FORMA_PAGAMENTO { get; set; }
        public string VALOR { get; set; }
        public string COD_FORMA_PAGAMENTO { get; set; }

        public string GetRow() => $"|{TIPO_REGISTRO}|{NOME_FORMA_PAGAMENTO}|{VALOR.Replace(".", ",")}|{COD_FORMA_PAGAMENTO}|";
    }

    public class FR99
    {
        public string TIPO_REGISTRO { get; set; }
        public string ASSINATURA { get; set; }

        public string GetRow() => $"|{TIPO_REGISTRO}|{ASSINATURA}|";
    }

    public class FinancialFile
    {
        public FR01 r01 { get; set; }
        public List<FR02> r02s { get; set; }
        public FR99 r99 { get; set; }

        /// <summary>
        /// Changes the object's state: it sets r01.ASSINATURA and replaces r99, so any r99 set
        /// earlier is discarded and both rows carry the given CNPJ. r01 and r02s must be set before
        /// the call. With two FR02 entries the result has four lines, each ending in
        /// Environment.NewLine.
        /// </summary>
        public string GetFile(string CNPJ)
        {
            var rowCount = 1;
            var sb = new StringBuilder();
            

            r01.ASSINATURA = CNPJ;
            sb.AppendLine(r01.GetRow());
            r02s.ForEach(r02 =>
            {
                rowCount++;
                sb.AppendLine(r02.GetRow());
            });
            this.r99 = new FR99()
            {
                TIPO_REGISTRO = "R99",
                ASSINATURA = CNPJ
            };
            sb.AppendLine(r99.GetRow());
            return sb.ToString();
        }
    }
}
