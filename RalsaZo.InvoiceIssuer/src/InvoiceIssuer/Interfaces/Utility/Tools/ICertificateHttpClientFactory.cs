/*
 * Declares a factory that builds an HttpClient from a client X509Certificate2.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.InvoiceIssuer.Interfaces.Utility.Tools
{
	public interface ICertificateHttpClientFactory
	{
		HttpClient Create(X509Certificate2 clientCertificate);
	}
}
