/*
 * Models the ReportSangria report as a Cabecalho with paging counts and a list of Payload entries.
 * Each entry has a siglaLoja string, a PDV number, a drt, a date and a list of payment entries.
 * ReportSangriaDb is a flat row holding a single PaymentTypeName and Value, whereas one Payload
 * holds a list of payment entries.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportSangria
    {
        public Cabecalho cabecalho { get; set; }
        public List<Payload> payload { get; set; }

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
        public class FormasPagamentos
        {
            public string formaPagto { get; set; }
            public int numeroFormaPagto { get; set; }
            /// <summary>
            /// The amount is a string here, while ReportSangriaDb.Value is a decimal.
            /// numeroFormaPagto and tipoMoeda are ints.
            /// </summary>
            public string valorSangria { get; set; }
            public int tipoMoeda { get; set; }
            public string numeroBanana { get; set; }
        }

        /// <summary>
        /// Wraps a single FormasPagamentos, so each list element nests one level deeper as an
        /// object holding a formasPagamentos object.
        /// </summary>
        [IgnoreAngularGenerator]
        public class FormasPagamento
        {
            public FormasPagamentos formasPagamentos { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Payload
        {
            public string siglaLoja { get; set; }
            public int numeroPDV { get; set; }

            /// <summary>
            /// drt is an int here but a string in ReportPrevention.Payload.
            /// </summary>
            public int drt { get; set; }

            public DateTime dataSangria { get; set; }
            public List<FormasPagamento> formasPagamentos { get; set; }
        }

    }

    [IgnoreAngularGenerator]
    public class ReportSangriaDb
    {
        public int InstallID { get; set; }
        public DateTime Date { get; set; }
        public int PdvNumber { get; set; }
        public int UserID { get; set; }
        public string UserLogin { get; set; }
        public int UserEmployeeCode { get; set; }
        public int OperatorID { get; set; }
        public string OperatorName { get; set; }
        public int OperatorEmployeeCode { get; set; }
        public string PaymentTypeName { get; set; }
        public decimal Value { get; set; }
    }
}
