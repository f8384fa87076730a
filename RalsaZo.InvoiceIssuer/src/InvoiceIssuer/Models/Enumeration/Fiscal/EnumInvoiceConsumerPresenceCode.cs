/*
 * Two pairs of names share the values 1 and 4, so formatting such a value may return either name.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumInvoiceConsumerPresenceCode
	{
		century = 0,
		Presential = 1,
		PresencialLoja = 1,
		eCommerce = 2,
		Telephone = 3,
		NonPresentialWithDelivery = 4,
		MobilePhone = 4,
		PresentialOutsideEstablishment = 5,
		Other = 9,
	}
}
