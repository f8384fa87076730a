/*
 * Declares the invoice-issuing operations of the business layer. Three synchronous members take
 * only the invoice request. Every other member is asynchronous and takes the per-call request-info
 * object first, then the operation's payload. Most members return a ResponseInvoice, so sends,
 * cancellations, inquiries, events, contingency and number skipping share one result shape.
 * Calculation, DANFE generation, provider checks and event inquiry each return their own type.
 */
using System;
using System.Threading.Tasks;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.Interfaces.Logging;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;

namespace RalsaZo.InvoiceIssuer.Interfaces.Business
{
	public interface IInvoiceIssuerBusiness
	{
		/// <summary>
		/// Calc and the two SAT XML builders are synchronous and take no request-info object, so no
		/// per-call context reaches them through their parameters.
		/// </summary>
		CalcResponse Calc(RequestInvoice request);
		ResponseInvoice GenerateSatXml(RequestInvoice request);
		ResponseInvoice GenerateSatXmlCancel(RequestInvoice request);

		/// <summary>
		/// isSyncEmission is a plain int that defaults to 0, so a caller that omits it always
		/// passes 0.
		/// </summary>
		Task<ResponseInvoice> CalcAndSendAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, int isSyncEmission = 0);
		Task<ResponseInvoice> CancelAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseProviderEnabled> CheckProviderEnabledAsync(RequestInfoFennovio requestInfoFennovio, RequestProviderEnabled request);
		Task<ResponseInvoice> ConsultAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> ConsultGTINAsync(RequestInfoFennovio requestInfoFennovio, GTINRequest request);
		/// <summary>
		/// method is an untyped int with no default, unlike EventAsync's EnumMethodRequest, so
		/// every caller must supply a value.
		/// </summary>
		Task<ResponseInvoice> ContingencyAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, int method);
		/// <summary>
		/// The parameter defaults to EnumMethodRequest.Event (5). Callers pass another member, such
		/// as EventManifest, to send a different method kind through the same signature.
		/// </summary>
		Task<ResponseInvoice> EventAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request, EnumMethodRequest eventMethod = EnumMethodRequest.Event);
		Task<ResponseInvoice> GenerateContingencyAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> GenerateContingencyCancelAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		/// <summary>
		/// The result type is GenerateDanfeRequest, not ResponseInvoice, so callers cannot treat it
		/// like the other generation results.
		/// </summary>
		Task<GenerateDanfeRequest> GenerateDanfeAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> GenerateXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> GenerateEventXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> GenerateSkipNumberXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> SignXmlAsync(RequestInfoFennovio requestInfoFennovio, RequestSignXml request);
		Task<ResponseInvoice> InquireAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> InquireInvoiceAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<InvoiceEventsResponse> InquireInvoiceEventsAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);

		/// <summary>
		/// The Obsolete attribute has no error flag, so calls still compile with a warning, and any
		/// class implementing the interface must still provide this member.
		/// </summary>
		[Obsolete("Descontinuado (D33): use CalcAndSendAsync ou IssueAsync. O método nunca chega ao provedor e termina sempre em InvalidOperationException; a rota POST v1/InvoiceIssuer/Send responde 501 sem chamá-lo.")]
		Task<ResponseInvoice> SendAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);

		Task<ResponseInvoice> SkipNumberAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> RegisterNFSeIssuerAsync(RequestInfoFennovio requestInfoFennovio, IssuerData request);
		Task<ResponseInvoice> IssueAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> InquireIssueAsync(RequestInfoFennovio requestInfoFennovio, RequestInvoice request);
		Task<ResponseInvoice> ProcessDesktopResultsAsync(RequestInfoFennovio requestInfoFennovio, RequestProcessDesktopResults request);
		Task<ResponseInvoice> ProcessDesktopSkipNumberResultsAsync(RequestInfoFennovio requestInfoFennovio, RequestProcessDesktopResults request);
	}
}
