/*
 * Checks one electronic payment transaction link and records a message for each failed rule,
 * appending the caller's reference text to every message.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Text.RegularExpressions;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    /// <summary>
    /// Classe para validação dos grupos de informação do pagamento da NFC-e
    /// </summary>
    public static class ValidationPaymentTransactionLink
    {
        /// <summary>
        /// Exactly eight uppercase letters or digits: "12345678" and "AB12CD34" match, "1234567"
        /// and "ab12cd34" do not.
        /// </summary>
        private static readonly Regex CnpjBasePattern = new Regex("^[A-Z0-9]{8}$");

        /// <summary>
        /// Realiza as validações da transação de pagamento eletrônico
        /// </summary>
        public static void Validate(ValidationResult validationResult, PaymentTransactionLink link, string reference)
        {
            var id_transacao = link.IdTransacaoFormatted;

            // Both ends are inclusive: 2 and 35 characters pass, 1 or 36 fail.
            validationResult.AssertArgumentTrue(id_transacao.Length >= 2 && id_transacao.Length <= 35, $"Identificador da transação financeira (idTransacao) deve ter de 2 a 35 caracteres{reference}");
            // The null test comes first so .Value is read only when a payment method is present.
            validationResult.AssertArgumentTrue(link.TpMeioPgto != null && Enum.IsDefined(typeof(EnumTpMeioPgto), link.TpMeioPgto.Value), $"Rejeição 1273: Meio de pagamento inválido{reference}");
            validationResult.AssertArgumentTrue(link.CnpjRecebFormatted.IsCnpj(), $"Rejeição 1274: CNPJ do recebedor do pagamento inválido{reference}");
            validationResult.AssertArgumentTrue(CnpjBasePattern.IsMatch(link.CnpjBasePspFormatted), $"CNPJ base da instituição financeira ou de pagamento (CNPJBasePSP) deve ter 8 caracteres{reference}");
        }
    }
}
