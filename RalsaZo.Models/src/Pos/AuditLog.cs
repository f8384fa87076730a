/*
 * Records one audited POS operation: its channel and type, the terminal, movement and operation
 * ids, the date, and the operator. Most context fields are nullable. A log can therefore leave out
 * tab, attendant, coupon, client, payment, item and monetary details that do not apply to that
 * operation.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class AuditLog
    {
        /// <summary>
        /// AuditLogID is a string, unlike the integer ids used elsewhere in this record.
        /// </summary>
        public string AuditLogID { get; set; }
        public int InstallID { get; set; }
        /// <summary>
        /// These are typed as AuditChannelLog and AuditTypeLog despite the ID suffix, so they hold
        /// values of those types rather than raw integers.
        /// </summary>
        public AuditChannelLog AuditLogChannelPosID { get; set; }
        public AuditTypeLog AuditLogTypePosID { get; set; }
        public int PDVID { get; set; }
        public string PDVName { get; set; }
        public string MovimentID { get; set; }
        public string OperationID { get; set; }
        public DateTime OperationDate { get; set; }

        /// <summary>
        /// Funcionario que realizou a operacao
        /// </summary>
        public int OperationUserID { get; set; }
        public string OperationUserName { get; set; }

        /// <summary>
        /// Funcionario que autorizou a operacao caso ela seja Chief
        /// </summary>
        public int? OperationUserAutorizationID { get; set; }
        /// <summary>
        /// Name that goes with OperationUserAutorizationID.
        /// </summary>
        public string OperationUserAutorizationName { get; set; }

        public string? ReasonDesc { get; set; }
        /// <summary>
        /// Nullable bool, so an operation can be logged with no outcome recorded.
        /// </summary>
        public bool? Success { get; set; }

        public int? NUSource { get; set; }

        /// <summary>
        /// De
        /// </summary>
        public int? BarTabNumber { get; set; }
        /// <summary>
        /// Para
        /// </summary>
        public int? BarTabNumberTo { get; set; }
        public int? AttendantUserID { get; set; }
        public string? AttendantUserName { get; set; }

        /// <summary>
        /// COO is stored as a long, the only 64-bit number in this record.
        /// </summary>
        public long? COO { get; set; }
        public int? CouponID { get; set; }

        /// <summary>
        /// ClientID is a nullable string here, whereas ClientBasicInfo uses an int.
        /// </summary>
        public string? ClientID { get; set; }
        public string? ClientName { get; set; }
        public string? ClientEmail { get; set; }
        public string? CPF_CNPJ { get; set; }

        public int? PaymentTypeID { get; set; }
        public string? PaymentTypeName { get; set; }
        public bool? IsDebit { get; set; }
        
        public int? ItemID { get; set; }
        public string? ItemName { get; set; }
        public string? ItemDsCodeBar { get; set; }
        public decimal? ItemAmount { get; set; }
        public decimal? ItemReturnAmount { get; set; }
        public decimal? ItemReturnValue { get; set; }

        public decimal? TotalValue { get; set; }
        public decimal? ConfirmValue { get; set; }
        public decimal? SubTotalValue { get; set; }
        /// <summary>
        /// Says whether DiscountValue is a percentage; TotalDiscountValue below is kept as a
        /// separate field.
        /// </summary>
        public bool? IsDiscountPercent { get; set; }
        public decimal? DiscountValue { get; set; }

        public decimal? TotalDiscountValue { get; set; }
        public decimal? ServiceFeeValue { get; set; }
        public decimal? TotalTipValue { get; set; }
        public decimal? DeliveryFeeValue { get; set; }
    }
}
