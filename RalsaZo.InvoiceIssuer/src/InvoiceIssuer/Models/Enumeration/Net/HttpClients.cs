/*
 * HTTP client choices. CURL is 0 and is therefore the default for an unset value, while a nullable
 * HttpClients can also be null.
 */
namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Net
{
	public enum HttpClients
	{
		CURL = 0,
		RestSharp = 1,
		Redundant = 2,
	}
}
