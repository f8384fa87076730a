using System.Linq;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    /// <summary>
    /// Check digits of the Brazilian documents and GTIN; masks are ignored.
    /// </summary>
    public static class ValidationTools
    {
        /// <summary>
        /// CNPJ of 14 characters, numeric or alphanumeric (each character counts as its code less
        /// 48), with the two module-11 check digits.
        /// </summary>
        public static bool IsCnpj(this string cnpj)
        {
            var value = StringTools.CleanDocument(cnpj);
            if (value == null || value.Length != 14 || !char.IsDigit(value[12]) || !char.IsDigit(value[13]) || value.All(c => c == value[0]))
                return false;
            int[] weights1 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] weights2 = { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            return CheckDigit(value, weights1) == value[12] - '0' && CheckDigit(value, weights2) == value[13] - '0';
        }

        public static bool IsCpf(this string cpf)
        {
            var value = StringTools.GetNumericCharacters(cpf);
            if (value == null || value.Length != 11 || value.All(c => c == value[0]))
                return false;
            int[] weights1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] weights2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            return CheckDigit(value, weights1) == value[9] - '0' && CheckDigit(value, weights2) == value[10] - '0';
        }

        private static int CheckDigit(string value, int[] weights)
        {
            int sum = 0;
            for (int i = 0; i < weights.Length; i++)
                sum += (value[i] - '0') * weights[i];
            int rest = sum % 11;
            return rest < 2 ? 0 : 11 - rest;
        }

        public static bool IsIeIsento(this string ie)
        {
            return ie != null && ie.Trim().ToUpperInvariant() == "ISENTO";
        }

        /// <summary>
        /// State registration: "ISENTO", or 2 to 14 digits.
        /// </summary>
        public static bool IsIe(string stateUF, string ie)
        {
            if (IsIeIsento(ie))
                return true;
            var value = StringTools.GetNumericCharacters(ie);
            return !string.IsNullOrEmpty(stateUF) && !string.IsNullOrEmpty(value) && value.Length >= 2 && value.Length <= 14;
        }

        /// <summary>
        /// State registration as the layouts take it: digits only, or "ISENTO".
        /// </summary>
        public static string FormatIe(this string stateUF, string ie, bool allowIsento = true)
        {
            if (ie == null)
                return null;
            if (IsIeIsento(ie))
                return allowIsento ? "ISENTO" : string.Empty;
            return StringTools.GetNumericCharacters(ie);
        }

        /// <summary>
        /// GTIN-8, 12, 13 or 14 with a valid check digit.
        /// </summary>
        public static bool IsValidGtin(string gtin)
        {
            if (string.IsNullOrEmpty(gtin) || !gtin.All(char.IsDigit) || !new[] { 8, 12, 13, 14 }.Contains(gtin.Length))
                return false;
            int sum = 0;
            for (int i = gtin.Length - 2, weight = 3; i >= 0; i--, weight = weight == 3 ? 1 : 3)
                sum += (gtin[i] - '0') * weight;
            return (10 - sum % 10) % 10 == gtin[gtin.Length - 1] - '0';
        }
    }
}
