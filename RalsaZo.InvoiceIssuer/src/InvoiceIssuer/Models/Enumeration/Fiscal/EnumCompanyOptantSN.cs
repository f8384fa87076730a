/*
 * Two option codes kept as explicit integers; 2 and 3 have no name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumCompanyOptantSN
	{
		SimplesNacional = 1,
		MEI = 4,
	}
}
