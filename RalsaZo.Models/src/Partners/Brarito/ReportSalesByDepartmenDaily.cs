/*
 * Models a report made of a Cabecalho with paging counts, a list of Payload entries and one
 * RodapeControle with file-level totals. Each Payload entry is a codigoSecao with a date and
 * string tax values. ReportSalesByDepartmenDailyDb is a dated row holding the invoice total plus
 * decimal ICMS, PIS and COFINS totals, aliquots and calculation bases.
 * ReportSalesByDepartmenDailySummaryDb holds an invoice total and invoice and client counts. The
 * nested types have the same shape as those of the same name in the ECF transaction model but are
 * distinct classes, so instances cannot be assigned across.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportSalesByDepartmenDaily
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
            /// <summary>
            /// The section code is an int, while every amount in this entry is a string.
            /// </summary>
            public int codigoSecao { get; set; }
            public DateTime dataMovimentoVendasSetor { get; set; }
            public string valorContabil { get; set; }
            public string valorICMS { get; set; }
            public string valorBaseCalculoPIS { get; set; }
            public string valorBaseCalculoCOFINS { get; set; }
            public string valorPIS { get; set; }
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

    [IgnoreAngularGenerator]
    public class ReportSalesByDepartmenDailyDb
    {

        public DateTime Date { get; set; }

        public decimal InvoiceTotal { get; set; }

        public decimal IcmsTotal { get; set; }
        /// <summary>
        /// Each tax has total, aliquot and base fields. Payload has no aliquot field, so the
        /// aliquots have no counterpart in the report shape.
        /// </summary>
        public decimal IcmsAliquot { get; set; }
        public decimal IcmsTaxCalculationBase { get; set; }

        public decimal PisTotal { get; set; }
        public decimal PisAliquot { get; set; }
        public decimal PisTaxCalculationBase { get; set; }

        public decimal CofinsTotal { get; set; }
        public decimal ConfinsAliquot { get; set; }
        public decimal CofinsTaxCalculationBase { get; set; }

    }

    [IgnoreAngularGenerator]
    public class ReportSalesByDepartmenDailySummaryDb
    {
        /// <summary>
        /// Has no date field, so the summary is not tied to a single ReportSalesByDepartmenDailyDb
        /// row.
        /// </summary>
        public decimal InvoiceTotal { get; set; }
        public int InvoiceQuantity { get; set; }
        public int ClientQuantity { get; set; }
    }
}
