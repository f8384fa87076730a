/*
 * Internal is 1 and Interstate is 2; the default of 0 is unnamed.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum TransactionOperationType
	{
		Internal = 1,
		Interstate = 2,
	}
}
