/*
 * Shapes a tax-rate report: a cabecalho with codigoLoja, dataExtracao and counts; a list of
 * per-numeroECF rows; and a rodapeControle of totals. The row list is named movimentosFiscaisECF
 * rather than payload, so code written for the other report classes cannot fill it under the same
 * property name.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportPosTransactionsAliquot
    {
        public Cabecalho cabecalho { get; set; }
        public List<MovimentosFiscaisECF> movimentosFiscaisECF { get; set; }
        public RodapeControle rodapeControle { get; set; }

        [IgnoreAngularGenerator]
        public class CodigoLoja
        {
            public string codigoLoja { get; set; }
        }

        [IgnoreAngularGenerator]
        public class DataExtracao
        {
            public string dataExtracao { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Cabecalho
        {
            public CodigoLoja codigoLoja { get; set; }
            public DataExtracao dataExtracao { get; set; }
            public int totalRegistros { get; set; }
            public int totalPaginas { get; set; }
            public int totalRegistrosPorPagina { get; set; }
        }

        [IgnoreAngularGenerator]
        public class MovimentosFiscaisECF
        {
            /// <summary>
            /// Each row pairs an int numeroECF with baseCalculo, tipoAliquota, valorAliquota and
            /// impostoDebitado, the last four held as strings.
            /// </summary>
            public int numeroECF { get; set; }
            public string baseCalculo { get; set; }
            public string tipoAliquota { get; set; }
            public string valorAliquota { get; set; }
            public string impostoDebitado { get; set; }
        }

        [IgnoreAngularGenerator]
        public class RodapeControle
        {
            /// <summary>
            /// This footer has the same fields as the other reports' footers, but it is a separate
            /// nested type.
            /// </summary>
            public string nomeArquivoInterface { get; set; }
            public string dataMovimento { get; set; }
            public int numeroRegistrosArquivo { get; set; }
            public string valorContabilTotal { get; set; }
            public string baseCalculoTotal { get; set; }
            public string impostoDebitadoTotal { get; set; }
            public int numeroClientesTotal { get; set; }
            public int numeroMapaResumo { get; set; }
        }

    }
}
