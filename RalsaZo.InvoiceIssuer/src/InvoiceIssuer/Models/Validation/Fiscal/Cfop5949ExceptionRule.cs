/*
 * Decides whether CFOP 5949 is permitted for a company's state and ICMS CST. A null or empty
 * state, or a missing CST, is refused.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    public static class Cfop5949ExceptionRule
    {
        public const string Cfop5949 = "5949";

        public static bool IsAllowed(string companyStateUF, int? icmsCst)
        {
            if (String.IsNullOrEmpty(companyStateUF) || !icmsCst.HasValue)
            {
                return false;
            }
            // Trimming and upper-casing let " sp" match SP. RS and ES take CST 90 or 900, SP takes
            // 40 or 900, and any other state takes none.
            switch (companyStateUF.Trim().ToUpperInvariant())
            {
                case "RS":
                case "ES":
                    return icmsCst.Value == 90
                        || icmsCst.Value == 900;
                case "SP":
                    return icmsCst.Value == 40
                        || icmsCst.Value == 900;
                default:
                    return false;
            }
        }
    }
}
