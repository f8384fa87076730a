/*
 * Declares the SOAP transport pair. Request takes a built body, a compressed copy of it, a
 * certificate and an optional HttpClients choice. ProcessResult takes the raw response text
 * together with the request body and its XmlDocument, and returns a ResponseInvoice.
 */
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using System.Xml;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interfaces.Logging;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;

namespace RalsaZo.InvoiceIssuer.Interfaces.Business
{
	public interface ISoapClient
	{
		ResponseInvoice Request(
			RequestInfoFennovio requestInfoFennovio,
			Provider provider,
			string bodyRequest,
			string bodyCompressedRequest,
			ICertificate certificate,
			HttpClients? httpClient
		);

		ResponseInvoice ProcessResult(
			RequestInfoFennovio requestInfoFennovio,
			Provider provider,
			string bodyRequest,
			XmlDocument documentRequest,
			ICertificate certificate,
			string response
		);
	}
}
