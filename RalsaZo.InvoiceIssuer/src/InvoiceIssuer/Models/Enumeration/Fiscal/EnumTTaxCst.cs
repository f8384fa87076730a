/*
 * The members carry the numbers their names end with: 201, 202 and 203.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumTTaxCst
	{
		Tributada201 = 201,
		Tributada202 = 202,
		Tributada203 = 203,
	}
}
