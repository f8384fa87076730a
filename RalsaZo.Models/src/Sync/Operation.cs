/*
 * Data record for a sale or order operation that holds flat values, such as IDs, totals,
 * discounts, fiscal fields, invoice and partner JSON text, and delivery and cancel data. It also
 * holds object references and lists for the user, client, address, transactions, items, events,
 * seller, delivery and PBMAuth entries. Nothing here keeps the ID fields in step with the matching
 * objects, so each is set on its own. The two helper methods read the nullable totals and turn an
 * absent value into zero.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Library;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Pos;

namespace RalsaZo.Models.Sync
{
    public class Operation
    {
        #region <Properties>

        #region Basic Properties

        public string ID  { get; set; }
        public int OperationID { get; set; }
        public string MovementID { get; set; }
        public long UserID { get; set; }
        public long? OperatorID { get; set; }
        public long ApprovalUserID { get; set; }
        public string ClientID { get; set; }
        public long OperationTypeID { get; set; }
        public double? SubtotalValue { get; set; }
        public double? TotalTip { get; set; }
        public decimal? TotalRescue { get; set; } 
        public double? TotalDeliveryFee { get; set; }
        /// <summary>
        /// IsPercentDiscount, DiscountValue and DiscountPercent are separate fields, and this class
        /// never works out one discount form from the other.
        /// </summary>
        public bool IsPercentDiscount { get; set; }
        public double DiscountValue { get; set; }
        public double DiscountPercent { get; set; }
        public double? TotalValue { get; set; }
        public DateTime Date { get; set; }
        public OperationStatus Status { get; set; }
        public DateTime? ECFDate { get; set; }
        public int? CCF { get; set; }
        public long? COO { get; set; }
        public int? EcfPrinterID { get; set; }
        public long Timestamp { get; set; }
        public int? SellerID { get; set; }
        public string SellerOfflineID { get; set; }
        public string InvoiceJson { get; set; }
        public string InvoiceJson2 { get; set; }
        public int? InvoiceID { get; set; }
        public string CancelXml { get; set; }
        public int? CouponID { get; set; }
        public int CouponItemID { get; set; }
        public string ClientAddressID { get; set; }
        public int? DeliveryPartnerID { get; set; }
        public DateTime? DeliveryStartDate { get; set; }
        public DateTime? DeliveryEndDate { get; set; }
        public bool IsScheduled { get; set; }
        public DateTime? ScheduledDateTime { get; set; }
        public string DeliveryPersonName { get; set; }
        public bool HasCourtesy { get; set; }
        public bool IsDelivery { get; set; }
        public string ClientIdCode { get; set; }
        public string DeliverymanID { get; set; }
        public long DeliveryTypeID { get; set; }
        public int? DeliverySequence { get; set; }
        public bool IsTakeOut { get; set; }
        public string PdvName { get; set; }
        /// <summary>
        /// TotalItems holds whatever value was set and is not counted from OperationItemList, and
        /// virtual lets a derived type override it.
        /// </summary>
        public virtual int TotalItems { get; set; }
        public PartnersEnum? PartnerID { get; set; }
        public string PartnerClientCpfCnpj { get; set; }
        public string PartnerDataRequestJson { get; set; }
        public string PartnerDataResponseJson { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
        public DateTime? CancelDate { get; set; }
        public int? CancelUserID { get; set; }
        #endregion

        #region Associated Objects

        /// <summary>
        /// The associated objects are virtual so a derived type may override them, and none of the
        /// lists is created here, so each starts null.
        /// </summary>
        public virtual User User { get; set; }
        public virtual User ApprovalUser { get; set; }
        public virtual Client Client { get; set; }
        public virtual ClientAddress ClientAddress { get; set; }
        public virtual OperationType OperationType { get; set; }
        public virtual List<Transaction> TransactionList { get; set; }
        public virtual List<OperationItem> OperationItemList { get; set; }
        public virtual List<OperationEvent> OperationEventList { get; set; }
        public virtual Seller Seller { get; set; }
        public virtual Deliveryman Deliveryman { get; set; }
        public virtual DeliveryType DeliveryType { get; set; }
        /// <summary>
        /// The Pos.PBMAuth qualifier means this list holds the type from the RalsaZo.Models.Pos
        /// namespace, not the PBMAuth declared in this Sync namespace.
        /// </summary>
        public virtual List<Pos.PBMAuth> PBMAuthList { get; set; }
        #endregion

        #endregion
        /// <summary>
        /// Returns SubtotalValue, or 0 when it has no value: null gives 0 and 12.5 gives 12.5, so a
        /// caller cannot tell an absent subtotal from a zero one.
        /// </summary>
        public double GetSubtotalValue()
        {
            if (!this.SubtotalValue.HasValue)
                return 0;

            return this.SubtotalValue.Value;
        }
        /// <summary>
        /// Follows the same rule for TotalValue: null yields 0, and a stored 30.0 comes back as
        /// 30.0.
        /// </summary>
        public double GetTotalValue()
        {
            if (!this.TotalValue.HasValue)
                return 0;

            return this.TotalValue.Value;
        }
    }
}
