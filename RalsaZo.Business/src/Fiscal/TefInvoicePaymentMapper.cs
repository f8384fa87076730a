/*
 * Fills the card and PIX integration fields of an invoice payment from the TEF transaction
 * attached to an order payment. Apply first re-parses the stored TEF JSON onto the OrderPayment,
 * overwriting its fields, and then normalizes the invoice payment name. Next it takes the acquirer
 * CNPJ from the explicit value or from keywords in the provider name. It writes the integration
 * fields only when both an auth code and an acquirer CNPJ exist. All members are static and share
 * only the two read-only lookup tables.
 */
using System;
using System.Linq;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.ZenvoVo;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal
{
    /// <summary>
    /// Maps TEF transaction data from OrderPayment to InvoicePayment tag values
    /// required by SEFAZ <detPag> blocks (integration indicator, auth code, terminal id).
    /// </summary>
    public static class TefInvoicePaymentMapper
    {
        /// <summary>
        /// NormalizeName leaves any name already in this list untouched; the comparison runs after
        /// the same RemoveSpecialCharacters, Trim and upper-case normalization.
        /// </summary>
        private static readonly string[] KnownInvoicePaymentNames =
        {
            "CARTAO DE CREDITO",
            "CARTAO DE DEBITO",
            "PAGAMENTO INSTANTANEO PIX"
        };

        /// <summary>
        /// Acquirer CNPJ lookup table. Key is the uppercase accent-stripped keyword that appears in the TEF/gateway
        /// provider, value is the acquirer's CNPJ.
        /// </summary>
        private static readonly (string Keyword, string Cnpj)[] AcquirerCnpjByKeyword =
        {
            ("CIELO",       "01027058000191"),
            ("VISANET",     "01027058000191"),
            ("REDE",        "01425787000104"),
            ("ITAU",        "01425787000104"),
            ("STONE",       "16501555000157"),
            ("PAGSEGURO",   "08561701000101"),
            ("PAGBANK",     "08561701000101"),
            ("MERCADOPAGO", "10573521000191"),
            ("MERCADO PAGO","10573521000191"),
            ("GETNET",      "10440482000154"),
            ("SUMUP",       "18465955000158")
        };

        /// <summary>
        /// Mutates both arguments: orderPayment receives the re-hydrated TEF fields, and
        /// invoicePayment may get a new Name even when no integration fields are written. For
        /// example, a present auth code with an unknown provider and no valid AcquirerCnpj leaves
        /// those fields unset.
        /// </summary>
        public static void Apply(InvoicePayment invoicePayment, OrderPayment orderPayment, string receiverCnpj)
        {
            // Without parsed TEF data or a prior IsTefIntegrated flag, nothing is changed, not
            // even the name.
            if (!ResolveTefData(orderPayment)) return;

            NormalizeName(invoicePayment, orderPayment);

            // A parsed CNPJ with exactly 14 digits takes precedence; the provider keyword lookup
            // is used only when it is missing or malformed.
            string acquirerCnpj = OnlyCnpjDigits(orderPayment.AcquirerCnpj) ?? ResolveAcquirerCnpj(orderPayment.TefProvider);

            // Both an authorization code and an acquirer CNPJ are required; otherwise the payment
            // keeps only whatever the name normalization set.
            if (string.IsNullOrWhiteSpace(orderPayment.AuthCode) || acquirerCnpj == null) return;

            invoicePayment.IntegrationType = 1;
            invoicePayment.PaymentCode = orderPayment.AuthCode;
            invoicePayment.TerminalID = orderPayment.TerminalID;
            // PIX payments carry no brand code, and an empty card brand also yields null here.
            invoicePayment.CardBrandCode = orderPayment.IsPix ? null : MapCardBrandToSefazCode(orderPayment.CardBrand);
            invoicePayment.AcquirerCnpj = acquirerCnpj;
            // ReceiverCnpj becomes null unless the supplied value contains exactly 14 digits.
            invoicePayment.ReceiverCnpj = OnlyCnpjDigits(receiverCnpj);
        }

        // Parses orderPayment.TefData and re-hydrates TEF fields. Returns true if TEF data is available.
        private static bool ResolveTefData(OrderPayment orderPayment)
        {
            // When TefData is blank, fails to parse or parses to null, the result falls back to
            // the existing IsTefIntegrated flag, and the previously stored fields are then used as
            // they are.
            if (!string.IsNullOrWhiteSpace(orderPayment.TefData))
            {
                try
                {
                    // The null-conditional turns an unrecognized provider into a null result
                    // instead of an exception.
                    var tefData = TEFProvider.InstanceByJsonData(orderPayment.TefData)?.ParseJsonData(orderPayment.TefData);

                    if (tefData != null)
                    {
                        // Each getter result overwrites the stored field, so a getter that fails
                        // replaces an earlier value with null.
                        orderPayment.IsTefIntegrated = true;
                        orderPayment.AuthCode = SafeGet(tefData.GetFiscalAuthCode);
                        orderPayment.CardBrand = SafeGet(tefData.GetCardBrand);
                        orderPayment.CardType = SafeGet(tefData.GetCardType);
                        orderPayment.TerminalID = SafeGet(tefData.GetTerminalID);
                        orderPayment.TefProvider = SafeGet(tefData.GetProvider);
                        orderPayment.AcquirerCnpj = SafeGet(tefData.GetAcquirerCnpj);
                        // IsPix is called outside SafeGet, so if it throws, the catch leaves the
                        // other fields already overwritten, and the method still returns true
                        // because IsTefIntegrated was just set.
                        orderPayment.IsPix = tefData.IsPix();

                        return true;
                    }
                }
                catch
                {
                    // Fall through to the IsTefIntegrated-only path below
                }
            }

            return orderPayment.IsTefIntegrated;
        }

        // TefData's getters can throw, so we isolate each one and swallow errors instead of failing the whole invoice.
        private static string SafeGet(Func<string> getter)
        {
            try
            {
                return getter();
            }
            catch
            {
                return null;
            }
        }

        private static void NormalizeName(InvoicePayment invoicePayment, OrderPayment orderPayment)
        {
            // A null name stays null here and falls through to the PIX and card-type rules.
            var normalizedName = invoicePayment.Name?.RemoveSpecialCharacters(false, true).Trim().ToUpperInvariant();

            // A name that already matches a known label wins over the order's PIX or card type.
            if (!string.IsNullOrEmpty(normalizedName) && KnownInvoicePaymentNames.Contains(normalizedName)) return;

            if (orderPayment.IsPix)
            {
                invoicePayment.Name = "PAGAMENTO INSTANTANEO PIX";
                return;
            }

            // Only CREDITO or DEBITO after normalization rename the payment; any other card type
            // leaves the name as it was.
            var normalizedCardType = orderPayment.CardType?.RemoveSpecialCharacters(false, true).Trim().ToUpperInvariant();

            if (normalizedCardType == "CREDITO")
            {
                invoicePayment.Name = "CARTAO DE CREDITO";
                return;
            }

            if (normalizedCardType == "DEBITO")
            {
                invoicePayment.Name = "CARTAO DE DEBITO";
            }
        }

        /// <summary>
        /// Returns the acquirer CNPJ for a given TEF provider string (e.g. "PagSeguro", "Rede", "Stone", "Cielo").
        /// Returns null if no known mapping is found.
        /// </summary>
        public static string ResolveAcquirerCnpj(string tefProvider)
        {
            // Matching is by substring and stops at the first hit in table order, so a provider
            // string containing two keywords gets the earlier entry's CNPJ.
            var normalized = tefProvider?.RemoveSpecialCharacters(false, true).Trim().ToUpperInvariant();

            if (string.IsNullOrEmpty(normalized)) return null;

            foreach (var (keyword, cnpj) in AcquirerCnpjByKeyword)
            {
                if (normalized.Contains(keyword)) return cnpj;
            }

            return null;
        }

        private static string OnlyCnpjDigits(string cnpj)
        {
            // Drops every non-digit, so "12.345.678/0001-90" becomes "12345678000190"; a null
            // input is treated as empty.
            var onlyDigits = new string((cnpj ?? string.Empty).Where(char.IsDigit).ToArray());

            // Any other length, including zero, yields null so that callers can fall back.
            return onlyDigits.Length == 14 ? onlyDigits : null;
        }

        public static string MapCardBrandToSefazCode(string cardBrand)
        {
            // An empty brand gives null, whereas a non-empty unrecognized brand gives the default
            // code.
            if (string.IsNullOrEmpty(cardBrand)) return null;

            var normalized = cardBrand.RemoveSpecialCharacters(false, true).Trim().ToUpperInvariant();

            switch (normalized)
            {
                case "VISA":
                    return "01";
                case "MASTER":
                case "MASTERCARD":
                    return "02";
                case "AMEX":
                case "AMERICANEXPRESS":
                    return "03";
                case "SOROCRED":
                    return "04";
                case "DINERS":
                case "DINERSCLUB":
                    return "05";
                case "ELO":
                    return "06";
                case "HIPERCARD":
                    return "07";
                case "AURA":
                    return "08";
                case "CABAL":
                    return "09";
                // Any non-empty brand not listed above maps to 99.
                default:
                    return "99";
            }
        }
    }
}
