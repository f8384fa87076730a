/*
 * Models voucher status data and a certificate issue exchange. The status response extends
 * GetVoucherResponse with string fields only. IssueInfo pairs an IssueRequest with its
 * IssueResponse. The request keeps credentials plus nullable markers for request date, issued and
 * configured.
 */
using System;

namespace RalsaZo.Models.Partners.Welvanor
{
    /// <summary>
    /// Every field, flags and dates included, is a string. Values such as dataEmissao and
    /// dataVencimento must be parsed by whoever reads them.
    /// </summary>
    public class GetVoucherStatusResponse : GetVoucherResponse
    {
        public string bloqueado { get; set; }
        public string situacao { get; set; }
        public string codVenda { get; set; }
        public string cont { get; set; }
        public string nomeCliente { get; set; }
        public string negociacao { get; set; }
        public string empenho { get; set; }
        public string codProduto { get; set; }
        public string nomeProduto { get; set; }
        public string alocado { get; set; }
        public string nomeSugestao { get; set; }
        public string cpfcnpjSugestao { get; set; }
        public string serial_sugestao { get; set; }
        public string restrito { get; set; }
        public string nomeCert { get; set; }
        public string cpfcnpjCert { get; set; }
        public string num_cert { get; set; }
        public string dataEmissao { get; set; }
        public string dataVencimento { get; set; }
    }

    public class IssueInfo
    {
        public IssueRequest Request { get; set; }
        public IssueResponse Response { get; set; }
    }

    public class IssueRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public DateTime? RequestDate { get; set; }
        /// <summary>
        /// Nullable flags have three states, so null stays distinct from an explicit false.
        /// </summary>
        public bool? Issued { get; set; }
        public bool? Configured { get; set; }

        /// <summary>
        /// The constructor sets all three nullable fields to null, so a new request has no date and
        /// neither flag set.
        /// </summary>
        public IssueRequest()
        {
            RequestDate = null;
            Issued = null;
            Configured = null;
        }
    }

    public class IssueResponse
    {
        /// <summary>
        /// Numeric result code with a message and a detail string.
        /// </summary>
        public int code { get; set; }
        public string message { get; set; }
        public string detail { get; set; }
    }
}
