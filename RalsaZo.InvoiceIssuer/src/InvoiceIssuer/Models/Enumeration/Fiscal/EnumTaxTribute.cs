/*
 * Tax kinds numbered 1 to 12 in declaration order. No member has the value 0.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumTaxTribute
	{
		ICMS = 1,
		PIS = 2,
		COFINS = 3,
		IPI = 4,
		II = 5,
		ISSQN = 6,
		IRPJ = 7,
		CSLL = 8,
		INSS = 9,
		IBS = 10,
		CBS = 11,
		IS = 12
	}
}
