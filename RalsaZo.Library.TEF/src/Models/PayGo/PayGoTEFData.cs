/*
 * Adapts PayGo results, held as a list of name/value parameters, to the provider-neutral TEFData
 * accessors. Each getter scans the list for one PWINFO_ name and takes the first match, so a
 * repeated name resolves to its earliest entry and a missing one gives null. Some values are
 * post-processed: coded card and financing types become labels, names are cut to their first word,
 * and the date and amount go through the base-class parsing helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Library.TEF.Models.PayGo
{
    public class PayGoTEFData : TEFData
    {
        /// <summary>
        /// Every getter searches this list, so it must not be null when a getter is called.
        /// </summary>
        public List<PayGoParameter> PayGoParameterList { get; set; }

        public PayGoTEFData()
        {
            PayGoParameterList = new List<PayGoParameter>();
        }

        public PayGoTEFData(List<PayGoParameter> parameterList)
        {
            // Stores the caller's list reference, not a copy, so later changes to that list show
            // up in every getter.
            PayGoParameterList = parameterList;
        }

        public override string GetAuthCode()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_AUTHCODE")?.parameterValue;
        }

        public override string GetCardBrand()
        {
            // Keeps only the text before the first space, so "MASTERCARD DEBITO" gives
            // "MASTERCARD". Without a space the whole value is kept.
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_CARDNAME")?.parameterValue?.Split(' ')[0];
        }

        public override string GetCardType()
        {
            // Card type codes: "1" gives CRÉDITO, "2" gives DÉBITO and "4" gives VOUCHER. An
            // absent parameter gives null, and any other code gives OUTROS.
            switch (PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_CARDTYPE")?.parameterValue)
            {
                case "1":
                    return "CRÉDITO";
                case "2":
                    return "DÉBITO";
                case "4":
                    return "VOUCHER";
                case null:
                    return null;
                default:
                    return "OUTROS";
            }
        }

        public override string GetFinancingType()
        {
            // Financing codes: "1" gives À VISTA, "2" gives PARC. EMISSOR, "4" gives PARC. ESTAB.
            // and "8" gives PRÉ-DATADO. An absent parameter gives null, and any other code gives
            // OUTROS.
            switch (PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_FINTYPE")?.parameterValue)
            {
                case "1":
                    return "À VISTA";
                case "2":
                    return "PARC. EMISSOR";
                case "4":
                    return "PARC. ESTAB.";
                case "8":
                    return "PRÉ-DATADO";
                case null:
                    return null;
                default:
                    return "OUTROS";
            }
        }

        public override string GetMerchantID()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_AUTMERCHID")?.parameterValue;
        }

        public override string GetNSU()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_AUTEXTREF")?.parameterValue;
        }

        public override string GetNSUHost()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_AUTLOCREF")?.parameterValue;
        }

        public override string GetProvider()
        {
            // Unlike Cielo's constant, the provider name is whatever authorizing system the
            // parameter list reports.
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_AUTHSYST")?.parameterValue;
        }

        public override DateTime GetTransactionDateTime()
        {
            // Expects a 14-digit timestamp laid out year, month, day, hour, minute, second.
            return ReturnParsedDateTime(PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_DATETIME")?.parameterValue, "yyyyMMddHHmmss");
        }

        public override decimal GetValue()
        {
            // The amount parameter is in hundredths and decimal.Zero is passed as the helper's
            // fallback, so "1050" becomes 10.50.
            return ReturnParsedDecimal(PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_TOTAMNT")?.parameterValue, decimal.Zero) / 100;
        }

        public override TEFTypeEnum GetTEFProvider()
        {
            return TEFTypeEnum.PayGo;
        }

        public override string GetTerminalID()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_POSID")?.parameterValue;
        }

        public override string GetProductName()
        {
            return PayGoParameterList.FirstOrDefault(x => x.parameterName == "PWINFO_PRODUCTNAME")?.parameterValue?.Split(' ')[0];
        }
    }
}
