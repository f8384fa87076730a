/*
 * Pairs a paged report shape with a flat row type. ReportPrevention holds a Cabecalho, made of the
 * codigoLoja and dataExtracao wrappers and three paging counts, followed by a list of Payload
 * entries. ReportPreventionDb is a single row that combines coupon, item, user, operator and
 * optional invoice data. Amounts and quantities are strings in Payload but decimal or int in the
 * Db row, so moving a value between the two needs a conversion to or from text. Each nested type
 * is its own class, separate from the classes of the same name nested in the other report models.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportPrevention
    {
        public Cabecalho cabecalho { get; set; }
        public List<Payload> payload { get; set; }

        /// <summary>
        /// Wraps one string, so the value nests as an object inside Cabecalho rather than appearing
        /// as a plain string.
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
            public int totalRegistros { get; set; }
            public int totalPaginas { get; set; }
            public int totalRegistrosPorPagina { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Payload
        {
            public string siglaLoja { get; set; }
            public string numeroPDVBalcao { get; set; }
            /// <summary>
            /// These dates are DateTime values, while the dataExtracao inside Cabecalho is a
            /// string.
            /// </summary>
            public DateTime dataMovimentacao { get; set; }
            public DateTime dataAtual { get; set; }
            public int drtFiscalizador { get; set; }
            public string numeroTransacao { get; set; }
            public int departamento { get; set; }
            public int produto { get; set; }
            public string descricaoProduto { get; set; }
            public string quantidadeProduto { get; set; }
            public string valor { get; set; }
            public string tipoRetorno { get; set; }
            public string descritivoRetorno { get; set; }
            public string drt { get; set; }
        }
    }

    [IgnoreAngularGenerator]
    public class ReportPreventionDb
    {
        public int InstallID { get; set; }
        public int CouponID { get; set; }
        public long CouponNumber { get; set; }
        public DateTime CouponDate { get; set; }
        public DateTime CouponCancelDate { get; set; }
        public decimal CouponTotalValue { get; set; }
        public decimal CouponPaymentValue { get; set; }
        public int ItemID { get; set; }
        public int ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemBarcode { get; set; }
        /// <summary>
        /// Whole-number quantity, while Payload.quantidadeProduto is a string.
        /// </summary>
        public int Quantity { get; set; }
        public decimal ItemUnitValue { get; set; }
        public decimal ItemTotalValue { get; set; }
        public int PdvNumber { get; set; }
        public DateTime Date { get; set; }
        public int UserID { get; set; }
        public string UserLogin { get; set; }
        public int UserEmployeeCode { get; set; }
        public int OperatorID { get; set; }
        public string OperatorName { get; set; }
        public int OperatorEmployeeCode { get; set; }
        /// <summary>
        /// The three invoice keys are nullable, so a row can exist with no invoice. InvoiceTotal is
        /// a plain decimal, cannot express that absence, and defaults to 0 when unset.
        /// </summary>
        public int? InvoiceID { get; set; }
        public int? InvoiceModel { get; set; }
        public string InvoiceSerie { get; set; }
        public int? InvoiceNumber { get; set; }
        public decimal InvoiceTotal { get; set; }

    }
}
