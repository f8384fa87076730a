/*
 * Payment condition data keyed by PaymentConditionID. It holds the installment count and day
 * intervals as ints, rates such as DiscountTax, PercentInterest and PercentAnticipation as
 * doubles, and flags for purchase, sale and marketplace use. PercentFines and DaysToFines are
 * nullable, so they may be unset.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
	public class PaymentCondition
	{
		[Key]
		public int PaymentConditionID { get; set; }
		public string Name { get; set; }
		public int PaymentTypeID { get; set; }
		public int InstallmentsQuantity { get; set; }
		public int IntervalDays { get; set; }
		public int IntervalFirstDay { get; set; }
		public double DiscountTax { get; set; }
		public int ReceiveDays { get; set; }
		public bool IsCashCondition { get; set; }
		public bool IsActivePurchase { get; set; }
		public bool IsActiveSale { get; set; }
		public bool IsPreDefined { get; set; }
		public bool IsMarketplaceActive { get; set; }
		public bool CanDelete { get; set; }
		public double PercentInterest { get; set; }
		public double PercentAnticipation { get; set; }
		public int AccountManagementID { get; set; }
		public double FixedTax { get; set; }
		/// <summary>
		/// TempID is a string, separate from the int key.
		/// </summary>
		public string TempID { get; set; }
		public double? PercentFines { get; set; }
		public int? DaysToFines { get; set; }
	}
}
