/*
 * Kinds of request, numbered 1 to 12. No member has the value 0.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration
{
	public enum EnumMethodRequest
	{
		[Description("Invoice")]
		Send = 1,

		[Description("Inquire")]
		Inquire = 2,

		[Description("InquireInvoice")]
		InquireInvoice = 3,

		[Description("SkipNumber")]
		SkipNumber = 4,

		[Description("Event")]
		Event = 5,

		[Description("Cancel")]
		Cancel = 6,

		[Description("Consult")]
		Consult = 7,

		[Description("InquireSituation")]
		InquireSituation = 8,

		[Description("RegisterNFSe")]
		RegisterNFSe = 9,

		[Description("EventManifest")]
		EventManifest = 10,

		/// <summary>
		/// SendSynchronous has the same Description as Send, so a lookup by Description cannot tell
		/// the two apart.
		/// </summary>
		[Description("Invoice")]
		SendSynchronous = 11,

		[Description("ConciliacaoFinanceira")]
		ConciliacaoFinanceira = 12,
	}
}
