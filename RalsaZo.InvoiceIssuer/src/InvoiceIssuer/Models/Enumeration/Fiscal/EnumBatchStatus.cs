/*
 * Batch statuses numbered 1 to 4. Each Description repeats the member's own value as a string.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumBatchStatus
	{
		[Description("1")]
		NotSent = 1,
		[Description("2")]
		NotProcessed = 2,
		[Description("3")]
		ProcessedWithErrors = 3,
		[Description("4")]
		Processed = 4,
	}
}
