/*
 * A single code, 2; the enum's default of 0 has no name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumTaxClass
	{
		Service = 2,
	}
}
