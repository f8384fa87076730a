/*
 * Models a report made of a Cabecalho with paging counts, a list of MovimentosFiscais entries and
 * one RodapeControle that carries file-level totals. ReportEcfTransactionDb is a row with a Date
 * and a PdvNumber. It splits coupon counts and totals into not-canceled and canceled groups, and
 * adds invoice figures and ICMS, PIS and COFINS totals and bases.
 * ReportReportEcfTransactionSummaryDb holds a single set of those totals plus a client count.
 * Amounts are strings in the report shape and decimals in the Db types, so filling one from the
 * other needs a decimal-to-text conversion.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportReportEcfTransaction
    {
        public Cabecalho cabecalho { get; set; }
        public List<MovimentosFiscais> movimentosFiscais { get; set; }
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
        public class MovimentosFiscais
        {
            public int numeroECF { get; set; }
            public int contadorReducoes { get; set; }
            public int numeroOperacaoInicial { get; set; }
            public int numeroOperacaoFinal { get; set; }
            public string movimentoTotalBrutoDia { get; set; }
            public string valorTotalCancelados { get; set; }
            public string valorTotalDescontos { get; set; }
            public string valorContabil { get; set; }
            public string gtInicial { get; set; }
            public string gtFinal { get; set; }
            public int quantidadeClientes { get; set; }
            public string acumuladorIsento { get; set; }
            public string acumuladorNaoTributado { get; set; }
            public string acumuladorSubstituicaoTributaria { get; set; }
            public int contadorReinicioOperacao { get; set; }
            public string indicadorECFPeriferico { get; set; }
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
    public class ReportEcfTransactionDb
    {
        public DateTime Date { get; set; }
        public int PdvNumber { get; set; }
        /// <summary>
        /// Coupon figures come in two parallel groups of four, not-canceled and canceled. Each
        /// group has a count, a total, a payment total and a discount total.
        /// </summary>
        public int CouponNotCanceledQuantity { get; set; }
        public decimal CouponNotCanceledTotal { get; set; }
        public decimal CouponNotCanceledPaymentTotal { get; set; }
        public decimal CouponNotCanceledDiscountTotal { get; set; }

        public int CouponCanceledQuantity { get; set; }
        public decimal CouponCanceledTotal { get; set; }
        public decimal CouponCanceledPaymentTotal { get; set; }
        public decimal CouponCanceledDiscountTotal { get; set; }

        public decimal InvoiceTotal { get; set; }
        public int InvoiceQuantity { get; set; }
        public decimal IcmsTotal { get; set; }
        public decimal IcmsTaxCalculationBase { get; set; }
        public decimal IcmsZeroTotalItems { get; set; }
        public decimal PisTotal { get; set; }
        public decimal PisTaxCalculationBase { get; set; }
        public decimal CofinsTotal { get; set; }
        public decimal CofinsTaxCalculationBase { get; set; }

    }

    [IgnoreAngularGenerator]
    public class ReportReportEcfTransactionSummaryDb
    {

        /// <summary>
        /// Has no Date or PdvNumber, so nothing in it ties it to one ReportEcfTransactionDb row.
        /// </summary>
        public decimal InvoiceTotal { get; set; }
        public int ClientQuantity { get; set; }
        public decimal IcmsTotal { get; set; }
        public decimal IcmsTaxCalculationBase { get; set; }
        public decimal PisTotal { get; set; }
        public decimal PisTaxCalculationBase { get; set; }
        public decimal CofinsTotal { get; set; }
        public decimal CofinsTaxCalculationBase { get; set; }

    }
}
