/*
 * Invoice control stages. After Invoice (0), each action has an odd value and its response the
 * next even value, for example Cancel is 3 and CancelResponse is 4.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceControl
	{
		Invoice = 0,
		Send = 1,
		SendResponse = 2,
		Cancel = 3,
		CancelResponse = 4,
		Correction = 5,
		CorrectionResponse = 6,
		Invalidation = 7,
		InvalidationResponse = 8
	}
}
