/*
 * Builds a pipe-delimited sales file line by line. Each record class turns its fields into one
 * row, and SalesFile writes a header row, each R02 row followed by its R03 and R05 rows, and a
 * closing R99 row with a line count and the given CNPJ.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace RalsaZo.Models.Partners.Valrolio
{
    public class R03
    {
        public string TIPO_REGISTRO { get; set; }
        public string COD_EMPREGADO { get; set; }
        public string NOME_EMPREGADO { get; set; }
        public string CONTA { get; set; }
        public string HORARIO { get; set; }
        public string COD_ITEM { get; set; }
        public string NOME_ITEM { get; set; }
        public string MODO_PEDIDO { get; set; }
        public string CANCELADO { get; set; }
        public string MOTIVO_CANCELAMENTO { get; set; }
        public string VALOR { get; set; }
        public string QUANTIDADE { get; set; }
        public string DESCONTO { get; set; }
        public string CODIGO_DESCONTO { get; set; }
        public string ICMS_ISS { get; set; }
        public string TERMINAL { get; set; }

        /// <summary>
        /// Puts a pipe before every field and one after the last, so 16 fields give 17 pipes. A
        /// null field becomes empty, but a null VALOR or DESCONTO throws on Replace. Dots in those
        /// two become commas, so 12.50 is written as 12,50.
        /// </summary>
        public string GetRow()
        {
            return "|" + TIPO_REGISTRO +
                "|" + COD_EMPREGADO +
                "|" + NOME_EMPREGADO +
                "|" + CONTA +
                "|" + HORARIO +
                "|" + COD_ITEM +
                "|" + NOME_ITEM +
                "|" + MODO_PEDIDO +
                "|" + CANCELADO +
                "|" + MOTIVO_CANCELAMENTO +
                "|" + VALOR.Replace(".", ",") +
                "|" + QUANTIDADE +
                "|" + DESCONTO.Replace(".", ",") +
                "|" + CODIGO_DESCONTO +
                "|" + ICMS_ISS +
                "|" + TERMINAL +
                "|";
        }
    }
    /// <summary>
    /// Same fields and row layout as R03; GetFile itself never writes R04 rows.
    /// </summary>
    public class R04
    {
        public string TIPO_REGISTRO { get; set; }
        public string COD_EMPREGADO { get; set; }
        public string NOME_EMPREGADO { get; set; }
        public string CONTA { get; set; }
        public string HORARIO { get; set; }
        public string COD_ITEM { get; set; }
        public string NOME_ITEM { get; set; }
        public string MODO_PEDIDO { get; set; }
        public string CANCELADO { get; set; }
        public string MOTIVO_CANCELAMENTO { get; set; }
        public string VALOR { get; set; }
        public string QUANTIDADE { get; set; }
        public string DESCONTO { get; set; }
        public string CODIGO_DESCONTO { get; set; }
        public string ICMS_ISS { get; set; }
        public string TERMINAL { get; set; }

        public string GetRow()
        {
            return "|" + TIPO_REGISTRO +
                "|" + COD_EMPREGADO +
                "|" + NOME_EMPREGADO +
                "|" + CONTA +
                "|" + HORARIO +
                "|" + COD_ITEM +
                "|" + NOME_ITEM +
                "|" + MODO_PEDIDO +
                "|" + CANCELADO +
                "|" + MOTIVO_CANCELAMENTO +
                "|" + VALOR.Replace(".", ",") +
                "|" + QUANTIDADE +
                "|" + DESCONTO.Replace(".", ",") +
                "|" + CODIGO_DESCONTO +
                "|" + ICMS_ISS +
                "|" + TERMINAL +
                "|";
        }
    }
    public class R05
    {
        public string TIPO_REGISTRO { get; set; }
        public string COD_EMPREGADO { get; set; }
        public string NOME_EMPREGADO { get; set; }
        public string CONTA { get; set; }
        public string HORARIO { get; set; }
        public string COD_FORMA_PAGAMENTO { get; set; }
        public string NOME_FORMA_PAGAMENTO { get; set; }
        public string VALOR { get; set; }

        /// <summary>
        /// Nine pipes around eight fields; only VALOR has its dot changed to a comma, so 30.00
        /// becomes 30,00.
        /// </summary>
        public string GetRow()
        {
            return "|" + TIPO_REGISTRO +
                 "|" + COD_EMPREGADO +
                 "|" + NOME_EMPREGADO +
                 "|" + CONTA +
                 "|" + HORARIO +
                 "|" + COD_FORMA_PAGAMENTO +
                 "|" + NOME_FORMA_PAGAMENTO +
                 "|" + VALOR.Replace(".", ",") +
                 "|";
        }
    }
    public class R99
    {
        public string TIPO_REGISTRO { get; set; }
        public string QTDE_LINHAS { get; set; }
        public string ASSINATURA { get; set; }
        /// <summary>
        /// Writes the type, the line count and the signature, for example |R99|5|&lt;cnpj&gt;|.
        /// </summary>
        public string GetRow()
        {
            return "|" + TIPO_REGISTRO +
                 "|" + QTDE_LINHAS +
                 "|" + ASSINATURA +
                 "|";
        }
    }

    /// <summary>
    /// r01 and r02s must be set before GetFile runs, or it throws; r99 is rebuilt on every call.
    /// </summary>
    public class SalesFile
    {
        public R01 r01 { get; set; }
        public List<R02> r02s { get; set; }
        public R99 r99 { get; set; }

        /// <summary>
        /// Returns the whole file text with one Environment.NewLine after each row, R99 included.
        /// </summary>
        public string GetFile(string CNPJ)
        {
            // Starts at 1 to count the R01 row; the R99 row itself is not counted.
            int rowCount = 1;


            var sb = new StringBuilder();

            sb.AppendLine(r01.GetRow());

            // Each R02 adds itself plus its R03 and R05 rows. For example, one R02 with two R03
            // and one R05 gives 1 + 1 + 2 + 1 = 5, while the file holds six lines.
            r02s.ForEach(r02 =>
            {
                rowCount++;
                rowCount += r02.r03s.Count;
                rowCount += r02.r05s.Count;

                // The R02 row comes before its own R03 rows, which come before its R05 rows.
                sb.AppendLine(r02.GetRow());

                r02.r03s.ForEach(r03 => {
                    sb.AppendLine(r03.GetRow());
                });

                r02.r05s.ForEach(r05 => {
                    sb.AppendLine(r05.GetRow());
                });
            });


            // Replaces any r99 set beforehand, so only the computed count and the passed CNPJ end
            // up in the file.
            r99 = new R99 { TIPO_REGISTRO = "R99", QTDE_LINHAS = rowCount.ToString(), ASSINATURA = CNPJ };

            sb.AppendLine(r99.GetRow());

            return sb.ToString();
        }
    }
}
