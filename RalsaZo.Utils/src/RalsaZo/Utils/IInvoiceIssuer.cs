using RalsaZo.Common.Models;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Fiscal.Provider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Contract every fiscal provider implements. Each call takes the RequestInfoFennovio as its
    /// first argument and returns a Task, so implementations should not block the caller. Most
    /// operations share ResponseInvoiceIssuer as the result type, so callers read the outcome from
    /// that one shape. The exceptions are event queries, provider checks and issuer registration,
    /// which have their own response types. GenerateXmlAsync defaults signXml to true, so callers
    /// get a signed XML unless they pass false or null explicitly. What an implementation does with
    /// null is up to that implementation.
    /// </summary>
    public interface IInvoiceIssuer
    {
        /// <summary>
        /// Função Assíncrona para emissão do serviço.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna todos os dados da transmissão e os dados da invoice.</returns>
        Task<ResponseInvoiceIssuer> SendAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função assíncrona para consultar o status da NFCe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="consult"></param>
        /// <returns>Retorna todos os dados da transmissão.</returns>
        Task<ResponseInvoiceIssuer> ConsultAsync(RequestInfoFennovio requestInfoFennovio, Consult consult);

        /// <summary>
        /// Função Assíncrona para emissão do serviço.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna um objeto de invoice</returns>
        Task<ResponseInvoiceIssuer> IssueAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função assíncrona para consultar o status da NFCe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna todos os dados da transmissão.</returns>
        Task<ResponseInvoiceIssuer> InquireIssueAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função Assíncrona para assinatura do XML e envio da NFCe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna o XML da NFe para webservice</returns>
        Task<ResponseInvoiceIssuer> GenerateXmlAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice, bool? signXml = true);

        /// <summary>
        /// Assina XML e Envia para Sefaz
        /// </summary>
        Task<ResponseInvoiceIssuer> ProcessSignAndSendResultsAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice, Provider provider, string certificate, string xmlSendResponse);

        /// <summary>
        /// Takes the same arguments and has the same result type as InquireInvoiceAsync and
        /// InquireIssueAsync. The signature alone does not tell these calls apart, so check the
        /// implementation before swapping one for another.
        /// </summary>
        Task<ResponseInvoiceIssuer> InquireAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Same signature as InquireAsync. The interface defines no ordering or dependency between
        /// the two, so callers must not assume one has to run before the other.
        /// </summary>
        Task<ResponseInvoiceIssuer> InquireInvoiceAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função Assíncrona para consultar eventos da NFCe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="danfe"></param>
        Task<InvoiceEventsResponse> InquireInvoiceEventsAsync(RequestInfoFennovio requestInfoFennovio, string danfe);

        /// <summary>
        /// Função Assíncrona para cancelamento de NFCe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna todos os dados da transmissão e da NFe transmitida.</returns>
        Task<ResponseInvoiceIssuer> CancelAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// The int method argument is passed through unchecked at this level. The interface
        /// declares no valid range, so any allowed values and their meaning belong to each
        /// implementation. Compare GenerateContingencyAsync, which takes only the invoice and no
        /// method argument.
        /// </summary>
        Task<ResponseInvoiceIssuer> ContingencyAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice, int method);

        /// <summary>
        /// Função Assíncrona para criar Danfe PDF
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna o Danfe PDF</returns>
        Task<ResponseInvoiceIssuer> GenerateDanfeAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função Assíncrona para inutilização de números.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="skipNumber"></param>
        /// <returns>Retorna todos os dados da transmissão e os dados da invoice.</returns>
        Task<ResponseInvoiceIssuer> SkipNumberAsync(RequestInfoFennovio requestInfoFennovio, SkipNumber skipNumber);

        /// <summary>
        /// Função Assíncrona para eventos de NFe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="incident"></param>
        /// <returns>Retorna todos os dados da transmissão e os dados da invoice.</returns>
        Task<ResponseInvoiceIssuer> EventAsync(RequestInfoFennovio requestInfoFennovio, Incident incident);

        /// <summary>
        /// Função Assíncrona para eventos de NFe.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="incident"></param>
        /// <returns>Retorna todos os dados da transmissão e os dados da invoice.</returns>
        Task<ResponseInvoiceIssuer> EventManifestAsync(RequestInfoFennovio requestInfoFennovio, Incident incident);

        /// <summary>
        /// Uses the same ResponseInvoiceIssuer result as issuing and querying, so a caller cannot
        /// tell from the type whether the response holds only calculated values or also
        /// transmission data.
        /// </summary>
        Task<ResponseInvoiceIssuer> CalcAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função Assíncrona para emissão do serviço.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="invoice"></param>
        /// <returns>Retorna um objeto de invoice</returns>
        Task<ResponseInvoiceIssuer> GenerateContingencyAsync(RequestInfoFennovio requestInfoFennovio, Invoice invoice);

        /// <summary>
        /// Função Assíncrona para verificar se o serviço está habilitado na cidade informada.
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="stateCode"></param>
        /// <param name="cityCode"></param>
        /// <returns>Retorna se o serviço está disponível para uso.</returns>
        Task<ResponseInvoiceIssuerCheckProviderEnabled> CheckProviderEnabledAsync(RequestInfoFennovio requestInfoFennovio, int stateCode, int cityCode);

        /// <summary>
        /// Função Assíncrona para cadastrar no provider a certificado
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="issuerData"></param>
        /// <returns>Retorna o certificado cadastrado no provider</returns>
        Task<ResponseInvoiceIssuerRegisterNFSeIssuer> RegisterNFSeIssuerAsync(RequestInfoFennovio requestInfoFennovio, IssuerData issuerData);

        /// <summary>
        /// Função Assíncrona para assinar Xmls da SEFAZ
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="request"></param>
        /// <returns>Retorna o Xml recebido, assinado</returns>
        Task<ResponseInvoiceIssuer> SignXmlAsync(RequestInfoFennovio requestInfoFennovio, SignXmlRequest request);

        /// <summary>
        /// Função Assíncrona para consultar informações do GTIN
        /// </summary>
        /// <param name="requestInfoFennovio"></param>
        /// <param name="gtinList"></param>
        /// <returns>Retorna consulta dos produtos informados</returns>
        Task<ResponseInvoiceIssuer> ConsultGTINAsync(RequestInfoFennovio requestInfoFennovio, List<string> gtinList);
    }
}
