/*
 * Document models numbered 1 to 7, with each model's two-digit code in the Description. For
 * example, NFe is 1 but its Description is 55.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceModel
	{
		[Description("55")]
		NFe = 1,

		[Description("65")]
		NFCe = 2,

		[Description("75")]
		NFSe = 3,

		[Description("59")]
		CFe = 4,

		[Description("58")]
		MDFe = 5,

		[Description("57")]
		CTe = 6,

		[Description("60")]
		DFe = 7
	}
}
