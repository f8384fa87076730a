/*
 * Identifies calling applications by the explicit values 1, 2 and 9. No member has the value 0.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration
{
	public enum EnumApplication
	{
		[Description("RalsaZo.Erp")]
		ERP = 1,

		[Description("RalsaZo.Desktop")]
		CyraRel = 2,

		[Description("RalsaZo.Mobile.VendasNFCe")]
		MobileVendasNFCe = 9
	}
}
