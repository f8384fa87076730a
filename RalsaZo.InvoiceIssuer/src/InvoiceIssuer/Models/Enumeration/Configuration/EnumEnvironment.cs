/*
 * Deployment environments numbered from 1. An unset field holds 0, which matches no member.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration
{
	public enum EnumEnvironment
	{
		Production = 1,
		Homologation = 2,
		Development = 3
	}
}
