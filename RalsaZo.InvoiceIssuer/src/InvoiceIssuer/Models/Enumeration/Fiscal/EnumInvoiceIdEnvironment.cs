/*
 * One environment code, 1; any other integer cast to this type stays unnamed.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceIdEnvironment
	{
		Production = 1,
	}
}
