/*
 * Lists payment statuses with fixed numeric values from 0 (pending) through 8 (charged_back).
 */
namespace RalsaZo.Business.Partners.MercadoPagoPoint.ApiTypes
{
	public enum PaymentStatusEnum
	{
		pending = 0,
		approved = 1,
		authorized = 2,
		in_process = 3,
		in_mediation = 4,
		rejected = 5,
		cancelled = 6,
		refunded = 7,
		charged_back = 8
	}
}
