/*
 * Cancellation situations numbered 1 to 3. An unset value of 0 matches no member.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
	public enum EnumCancelSituation
	{
		Cancelada = 1,
		NaoCancelada = 2,
		Indeterminada = 3
	}
}
