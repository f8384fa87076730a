/*
 * Person kinds in which Legal is 0, so an unset field reads as Legal.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumPersonEntityType
	{
		Legal = 0,
		Individual = 1
	}
}
