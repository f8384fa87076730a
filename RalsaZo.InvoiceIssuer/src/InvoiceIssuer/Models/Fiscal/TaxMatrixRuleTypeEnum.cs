/*
 * Tax matrix rule kinds with implicit values 0 to 5, so Cfop is the default. The type is declared
 * in the Enumeration.Fiscal namespace.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum TaxMatrixRuleTypeEnum
	{
		Cfop,
		State,
		ProductType,
		NCM,
		Product,
		ExceptionType
	}
}
