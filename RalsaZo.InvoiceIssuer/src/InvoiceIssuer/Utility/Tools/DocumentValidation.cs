/*
 * Normalizes a CPF or CNPJ into a fixed-length string. It returns empty for blank or all-zero
 * input and throws FiscalValidationException when the value is neither a valid CPF nor a valid
 * CNPJ.
 */
using RalsaZo.InvoiceIssuer.Exceptions;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class DocumentValidation
    {
        public static string FixCnpjCpf(string cnpjCpf)
        {
            cnpjCpf = cnpjCpf?.Trim();

            if (string.IsNullOrEmpty(cnpjCpf))
            {
                return string.Empty;
            }

            var numericCnpjCpf = StringTools.RemoveSpecialCharacters(cnpjCpf, false, true, false, false, "");
            var cleanNumericCnpjCpf = CleanCnpjCpf(numericCnpjCpf);

            if (string.IsNullOrEmpty(cleanNumericCnpjCpf))
                return cleanNumericCnpjCpf;

            // Input of up to 11 characters is first tried as a CPF after left-padding with zeros;
            // if that check fails, the same digits are padded to 14 and must pass as a CNPJ.
            if (cleanNumericCnpjCpf.Length <= 11)
            {
                cleanNumericCnpjCpf = cleanNumericCnpjCpf.PadLeft(11, '0');

                if (ValidationTools.IsCpf(cleanNumericCnpjCpf))
                    return cleanNumericCnpjCpf;
            }

            cleanNumericCnpjCpf = cleanNumericCnpjCpf.PadLeft(14, '0');

            if (!ValidationTools.IsCnpj(cleanNumericCnpjCpf))
                throw new FiscalValidationException("CPF ou CNPJ informado é inválido.");

            return cleanNumericCnpjCpf;
        }

        /// <summary>
        /// Treats "0" and runs of 11 or 14 zeros as no document.
        /// </summary>
        private static string CleanCnpjCpf(string cnpjCpf)
        {
            var cpfEmpty = string.Empty.PadLeft(11, '0');
            var cnpjEmpty = string.Empty.PadLeft(14, '0');

            return cnpjCpf == cpfEmpty || cnpjCpf == cnpjEmpty || cnpjCpf == "0"
                ? string.Empty
                : cnpjCpf;
        }
    }
}
