/*
 * One named code, 1; any other integer cast to this type stays unnamed.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumCrt
	{
		SimplesNacional = 1,
	}
}
