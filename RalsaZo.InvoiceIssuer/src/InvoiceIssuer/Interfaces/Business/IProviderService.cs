/*
 * Declares the provider-facing steps of issuing a fiscal document. These steps resolve the
 * Provider that serves a request, build and sign the XML body, validate it against a schema and
 * compress it. They then send the body and turn the raw response into a ResponseInvoice. Request
 * and ProcessResult take the same parameters as the members of the same names on ISoapClient. A
 * Provider is resolved from a Config, from an invoice model with optional state and city codes,
 * or, through GetNFseRegiterProviderAsync, from the environment alone.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interfaces.Logging;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;

namespace RalsaZo.InvoiceIssuer.Interfaces.Business
{
	public interface IProviderService
	{
		/// <summary>
		/// obj is untyped, so the shape of the payload is checked only at run time. certificate,
		/// userToken and applyTaxConsumption default to null, empty and false.
		/// </summary>
		string GenerateBody(
			RequestInfoFennovio requestInfoFennovio,
			Provider provider,
			object obj,
			ICertificate certificate = null,
			string userToken = "",
			bool applyTaxConsumption = false
		);

		Task<Provider> GetProviderAsync(RequestInfoFennovio requestInfoFennovio, Config config);
		Task<Provider> GetNFseRegiterProviderAsync(RequestInfoFennovio requestInfoFennovio, EnumEnvironment environment);
		Task<Provider> GetProviderAsync(RequestInfoFennovio requestInfoFennovio, EnumInvoiceModel model, int? stateCode, int? cityCode);

		List<Provider> GetProviderCollection(RequestInfoFennovio requestInfoFennovio);

		ResponseInvoice Request(
			RequestInfoFennovio requestInfoFennovio,
			Provider provider,
			string body,
			string bodyCompressed,
			ICertificate certificate,
			HttpClients? httpClient
		);

		ResponseInvoice ProcessResult(
			RequestInfoFennovio requestInfoFennovio,
			Provider provider,
			string body,
			XmlDocument documentRequest,
			ICertificate certificate,
			string response
		);

		void SchemaValidation(RequestInfoFennovio requestInfoFennovio, Provider provider, string body);

		string Sign(Provider provider, string body, ICertificate certificate);

		string CompressString(string input);
	}
}
