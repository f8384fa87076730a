/*
 * Static helpers that gate and format extra payment-group fields. IsEnabledForState checks one
 * state code against a list kept in configuration. PaymentDate and PayerEstablishment each take an
 * enabled flag and return empty values whenever it is false or their inputs fail their checks.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public static class PaymentGroupRules
    {
        public const string StatesSettingKey = "GRUPO_YA_NT2023004_STATES";
        public const string DefaultStates = "";

        public static bool IsEnabledForState(IConfiguration configuration, string stateUF)
        {
            if (string.IsNullOrWhiteSpace(stateUF))
                return false;

            // A null configuration or a missing key falls back to DefaultStates. The entries are
            // split on commas or semicolons, empty pieces are dropped and the rest are trimmed, so
            // "SP; rj" enables both SP and RJ under a case-insensitive match.
            var states = (configuration?[StatesSettingKey] ?? DefaultStates)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim());

            return states.Any(x => string.Equals(x, stateUF.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public static string PaymentDate(bool enabled, DateTime? issueDate, string tpIntegra, int indPag)
        {
            // A date is returned only for indPag 0 with a non-empty tpIntegra. It is formatted as
            // yyyy-MM-dd with the invariant culture, so the output does not depend on the
            // machine's locale.
            if (!enabled || !issueDate.HasValue || string.IsNullOrEmpty(tpIntegra) || indPag != 0)
                return string.Empty;

            return issueDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static (string Cnpj, string UF) PayerEstablishment(
            bool enabled,
            string paymentCnpj,
            string paymentUF,
            string emitterCnpj)
        {
            if (!enabled)
                return (string.Empty, string.Empty);

            // Both CNPJs are reduced to their digits, so punctuated and plain forms compare equal.
            // The result is empty if the payment CNPJ does not reduce to exactly 14 digits, if the
            // UF is blank, or if it matches the emitter's CNPJ.
            var cnpj = new string((paymentCnpj ?? string.Empty).Where(char.IsDigit).ToArray());
            var issuer = new string((emitterCnpj ?? string.Empty).Where(char.IsDigit).ToArray());

            if (cnpj.Length != 14 || string.IsNullOrWhiteSpace(paymentUF) || cnpj == issuer)
                return (string.Empty, string.Empty);

            return (cnpj, paymentUF.Trim().ToUpperInvariant());
        }
    }
}
