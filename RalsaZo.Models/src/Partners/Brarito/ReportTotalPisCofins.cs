/*
 * ReportTotalPisCofins holds a Cabecalho with paging counts and a list of PiscofinsECF entries.
 * Each entry is an ECF number with string PIS and COFINS totals. ReportTotalPisCofinsDb is a
 * single row that carries coupon, invoice, user and operator data plus decimal ICMS, PIS and
 * COFINS totals, aliquots and calculation bases. The report shape therefore keeps only a small
 * part of what a Db row holds.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportTotalPisCofins
    {
        public Cabecalho cabecalho { get; set; }
        /// <summary>
        /// The property is spelled pisconfinsECF while its element type is PiscofinsECF. Anything
        /// that matches by property name uses the property's spelling.
        /// </summary>
        public List<PiscofinsECF> pisconfinsECF { get; set; }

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
        public class PiscofinsECF
        {
            public int numeroECF { get; set; }
            public string valorTotalPIS { get; set; }
            public string valorTotalCOFINS { get; set; }
        }
    }

    [IgnoreAngularGenerator]
    public class ReportTotalPisCofinsDb
    {
        public int InstallID { get; set; }
        public int CouponID { get; set; }
        public long CouponNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal TotalValue { get; set; }
        public decimal PaymentValue { get; set; }
        /// <summary>
        /// The invoice fields here are not nullable, unlike in ReportPreventionDb. A row without an
        /// invoice can therefore only show 0 in the int and decimal invoice fields.
        /// </summary>
        public int InvoiceID { get; set; }
        public int InvoiceModel { get; set; }
        public string InvoiceSerie { get; set; }
        public int InvoiceNumber { get; set; }
        public decimal InvoiceTotal { get; set; }
        public int PdvNumber { get; set; }
        public int UserID { get; set; }
        public string UserLogin { get; set; }
        public int UserEmployeeCode { get; set; }
        public int OperatorID { get; set; }
        public string OperatorName { get; set; }
        public int OperatorEmployeeCode { get; set; }

        /// <summary>
        /// Each tax has a total, an aliquot and a calculation base. PiscofinsECF carries only PIS
        /// and COFINS totals, so ICMS figures and aliquots have no place in the report shape.
        /// </summary>
        public decimal IcmsTotal { get; set; }
        public decimal IcmsAliquot { get; set; }
        public decimal IcmsTaxCalculationBase { get; set; }

        public decimal PisTotal { get; set; }
        public decimal PisAliquot { get; set; }
        public decimal PisTaxCalculationBase { get; set; }

        public decimal CofinsTotal { get; set; }
        public decimal ConfinsAliquot { get; set; }
        public decimal CofinsTaxCalculationBase { get; set; }
    }
}
