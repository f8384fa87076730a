/*
 * No and Yes map to 0 and 1, so default(EnumInvoiceIsConsumer) is No.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceIsConsumer
	{
		No = 0,
		Yes = 1,
	}
}
