/*
 * Shapes a devolution report in three parts: a cabecalho with codigoLoja, dataExtracao and record
 * and page counts; a list of payload rows; and a rodapeControle footer of totals. Counts and
 * numbers are ints, while value, rate and tax fields are strings, so callers format amounts before
 * setting them. The nested types are declared inside this class. They are therefore distinct from
 * the same-named types in the other report classes and cannot be assigned in their place.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportAccountingDevolution
    {
        public Cabecalho cabecalho { get; set; }
        public List<Payload> payload { get; set; }
        public RodapeControle rodapeControle { get; set; }   
        
        /// <summary>
        /// CodigoLoja and DataExtracao each wrap a single string in an object. A serializer
        /// therefore writes each one as a nested object holding one field, not as a bare string.
        /// </summary>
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
            /// <summary>
            /// totalRegistros, totalPaginas and totalRegistrosPorPagina are independent ints.
            /// Nothing here checks that they agree with one another or with the payload count.
            /// </summary>
            public int totalRegistros { get; set; }
            public int totalPaginas { get; set; }
            public int totalRegistrosPorPagina { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Payload
        {
            /// <summary>
            /// tipoDevolucao, flagCupom and every value, rate and tax field are strings, while
            /// numeroECF, codigoSetor, codigoOperadora and numeroDocumento are ints.
            /// </summary>
            public string tipoDevolucao { get; set; }
            public int codigoSetor { get; set; }
            public int numeroECF { get; set; }
            public int codigoOperadora { get; set; }
            public string valorDevolucao { get; set; }
            public string flagCupom { get; set; }
            public string tipoAliquota { get; set; }
            public string valorAliquota { get; set; }
            public string valorImposto { get; set; }
            public int numeroDocumento { get; set; }
            public string valorBaseCalculoPIS { get; set; }
            public string valorPIS { get; set; }
            public string valorBaseCalculoCOFINS { get; set; }
            public string valorCOFINS { get; set; }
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
