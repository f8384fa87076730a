/*
 * Holds one payment transaction's link data and exposes formatted views of it. The transaction id
 * is trimmed, the payment-means code is zero-padded, and both CNPJs are stripped of dots, slashes
 * and dashes. ResolveNPag assigns each link in a list its sequence number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class PaymentTransactionLink
    {
        public int? NPag { get; set; }
        public string IdTransacao { get; set; }
        public int? TpMeioPgto { get; set; }
        public string CnpjReceb { get; set; }
        public string CnpjBasePsp { get; set; }

        public string IdTransacaoFormatted =>
            IdTransacao?.Trim() ?? string.Empty;

        public string TpMeioPgtoFormatted =>
            TpMeioPgto.HasValue ? TpMeioPgto.Value.ToString("00") : string.Empty;

        public string CnpjRecebFormatted =>
            Normalize(CnpjReceb);

        public string CnpjBasePspFormatted =>
            Normalize(CnpjBasePsp);

        public static List<int> ResolveNPag(IList<PaymentTransactionLink> links)
        {
            // Uses each link's own NPag when it is set, or else its 1-based position. For three
            // links with NPag null, 5 and null, the result is [1, 5, 3]. Duplicates are not
            // checked.
            return links
                .Select((link, index) => link?.NPag ?? index + 1)
                .ToList();
        }

        private static string Normalize(string value)
        {
            return string.IsNullOrEmpty(value)
                ? string.Empty
                : value.Replace(".", "").Replace("/", "").Replace("-", "").Trim().ToUpperInvariant();
        }
    }
}
