/*
 * Shapes a sales report with the same cabecalho, payload list and rodapeControle layout as the
 * devolution report, but each payload row has only four fields. Its nested classes are its own
 * types, so a header or footer built for another report class cannot be assigned here.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportAccountingSale
    {
        public Cabecalho cabecalho { get; set; }
        public List<Payload> payload { get; set; }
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
        public class Payload
        {
            public int numeroECF { get; set; }
            /// <summary>
            /// codigoOperadora is a string here, whereas the devolution payload holds it as an int.
            /// Values moved between the two need converting.
            /// </summary>
            public string codigoOperadora { get; set; }
            public string tipoRecebimento { get; set; }
            /// <summary>
            /// valorContabil is text, so a decimal amount must be formatted before it is set.
            /// </summary>
            public string valorContabil { get; set; }
        }

        [IgnoreAngularGenerator]
        public class RodapeControle
        {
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
