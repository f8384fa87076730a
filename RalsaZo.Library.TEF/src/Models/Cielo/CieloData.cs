/*
 * Adapts a Cielo payment record, filled in through its public setters, to the provider-neutral
 * accessors that TEFData declares. Most getters return one top-level property as is. The card
 * type, product name and financing type are read from the nested PaymentFields object, so
 * paymentFields must be set before those getters are called. The transaction time is decoded from
 * requestDate as Unix milliseconds, and the value is decoded from amount as hundredths.
 */
using System;

namespace RalsaZo.Library.TEF.Models.Cielo
{
    public class CieloData : TEFData
    {
        public CieloData()
        {
        }

        public String accessKey { get; set; }
        /// <summary>
        /// Integer amount that GetValue reads as hundredths of the currency unit.
        /// </summary>
        public int amount { get; set; }
        public String applicationName { get; set; }
        public String authCode { get; set; }
        public String brand { get; set; }
        public String cieloCode { get; set; }
        public String description { get; set; }
        public int discountedAmount { get; set; }
        public String externalId { get; set; }
        public String id { get; set; }
        public int installments { get; set; }
        public String mask { get; set; }
        public String merchantCode { get; set; }
        /// <summary>
        /// Nested record that GetCardType, GetProductName and GetFinancingType dereference without
        /// a null check, so those calls throw NullReferenceException while it is null.
        /// </summary>
        public PaymentFields paymentFields { get; set; }
        public String primaryCode { get; set; }
        /// <summary>
        /// Kept as text, but GetTransactionDateTime requires it to hold an integer count of
        /// milliseconds since the Unix epoch.
        /// </summary>
        public String requestDate { get; set; }
        public String secondaryCode { get; set; }
        public String terminal { get; set; }

        public override string GetAuthCode()
        {
            return authCode;
        }

        public override string GetCardBrand()
        {
            return brand;
        }

        public override string GetCardType()
        {
            // Returns the same field as GetProductName, so both report identical text for a Cielo
            // record.
            return paymentFields.primaryProductName;
        }

        public override string GetFinancingType()
        {
            // Maps v40Code by exact string match: "4" or "8" gives À VISTA, "5" or "6" gives
            // PARCELADO and "9" gives PRÉ-DATADO. A missing code stays null, and any other value,
            // such as "7", gives OUTROS.
            switch (paymentFields.v40Code)
            {
                case "4":
                case "8":
                    return "À VISTA";
                case "5":
                case "6":
                    return "PARCELADO";
                case "9":
                    return "PRÉ-DATADO";
                case null:
                    return null;
                default:
                    return "OUTROS";
            }
        }

        public override string GetMerchantID()
        {
            return merchantCode;
        }

        public override string GetNSU()
        {
            // The NSU comes from cieloCode.
            return cieloCode;
        }

        public override string GetNSUHost()
        {
            // Cielo data has no separate host NSU, so callers always get null here.
            return null;
        }

        public override string GetProductName()
        {
            return paymentFields.primaryProductName;
        }

        public override string GetProvider()
        {
            // Constant label, unlike the PayGo version, which reports whatever the payload holds.
            return "CIELO";
        }

        public override TEFTypeEnum GetTEFProvider()
        {
            return TEFTypeEnum.Cielo;
        }

        public override string GetTerminalID()
        {
            return terminal;
        }

        public override DateTime GetTransactionDateTime()
        {
            // Convert.ToInt64 gives 0 for a null string, which yields the Unix epoch, and throws
            // FormatException for non-numeric text. The DateTime taken from the offset is the UTC
            // instant with Kind Unspecified; no local-time conversion happens.
            return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(requestDate)).DateTime;
        }

        public override decimal GetValue()
        {
            // Casting to double first avoids integer division: 1999 becomes 19.99 instead of 19.
            return Convert.ToDecimal((double)amount / 100);
        }

        /// <summary>
        /// Every value is stored as a string, including the counts, amounts and flag-like fields.
        /// The enclosing class reads only primaryProductName and v40Code.
        /// </summary>
        public class PaymentFields
        {
            public PaymentFields()
            {
            }

            public String applicationId { get; set; }
            public String applicationName { get; set; }
            public String avaiableBalance { get; set; }
            public String boardingTax { get; set; }
            public String cardCaptureType { get; set; }
            public String cardLabelApplication { get; set; }
            public String changeAmount { get; set; }
            public String cityState { get; set; }
            public String clientName { get; set; }
            public String creditAdminTax { get; set; }
            public String document { get; set; }
            public String documentType { get; set; }
            public String entranceMode { get; set; }
            public String externalCallMerchantCode { get; set; }
            public String finalCryptogram { get; set; }
            public String firstQuotaAmount { get; set; }
            public String firstQuotaDate { get; set; }
            public String hasConnectivity { get; set; }
            public String hasPassword { get; set; }
            public String hasPrintedClientReceipt { get; set; }
            public String hasSentMerchantCode { get; set; }
            public String hasSentReference { get; set; }
            public String hasSignature { get; set; }
            public String hasWarranty { get; set; }
            public String interestAmount { get; set; }
            public String isDoubleFontPrintAllowed { get; set; }
            public String isExternalCall { get; set; }
            public String isFinancialProduct { get; set; }
            public String isOnlyIntegrationCancelable { get; set; }
            public String merchantAddress { get; set; }
            public String merchantCode { get; set; }
            public String merchantName { get; set; }
            public String numberOfQuotas { get; set; }
            public String originalTransactionDate { get; set; }
            public String originalTransactionId { get; set; }
            public String pan { get; set; }
            public String paymentTransactionId { get; set; }
            public String paymentTypeCode { get; set; }
            public String primaryProductCode { get; set; }
            public String primaryProductName { get; set; }
            public String productName { get; set; }
            public String receiptPrintPermission { get; set; }
            public String requestDate { get; set; }
            public String secondaryProductCode { get; set; }
            public String secondaryProductName { get; set; }
            public String serviceTax { get; set; }
            public String statusCode { get; set; }
            public String totalizerCode { get; set; }
            public String typeName { get; set; }
            public String upFrontAmount { get; set; }
            public String v40Code { get; set; }
        }
    }
}
