using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ZXing;
using ZXing.Common;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    /// <summary>
    /// Text clean-up and formats of the fiscal layouts.
    /// </summary>
    public static class StringTools
    {
        /// <summary>
        /// Keeps letters, digits, spaces and the characters of neverRemove, acceptCharacters,
        /// delimiter or specialCharacters; removeDash and removeDotComa drop '-' and '.' ','
        /// even when listed there. Line breaks become spaces with removeLineEnter (are dropped
        /// otherwise); accents are dropped with removeAccents (and replaceAccent) unless
        /// lettersNoAccente. onlyNumeric keeps only letters, digits, spaces and specialCharacters
        /// (no punctuation, so a masked document becomes its digits); specific keeps digits only;
        /// alphaNumeric keeps letters and digits; removeAlpha drops letters.
        /// </summary>
        public static string RemoveSpecialCharacters(this string text, bool removeAccents = true, bool removeLineEnter = true, bool removeDash = false, bool removeDotComa = false, string neverRemove = "",
            bool onlyNumeric = false, bool specific = false, bool replaceAccent = true, bool lettersNoAccente = false, string specialCharacters = null, string delimiter = null,
            bool alphaNumeric = false, string acceptCharacters = null, bool removeAlpha = false)
        {
            if (text == null)
                return null;
            if (specific)
                return new string(text.Where(char.IsDigit).ToArray());

            if (removeAccents && replaceAccent && !lettersNoAccente)
                text = RemoveDiacritics(text);
            if (alphaNumeric)
                return new string(text.Where(char.IsLetterOrDigit).ToArray());

            var keep = onlyNumeric ? specialCharacters ?? "" : (neverRemove ?? "") + (acceptCharacters ?? "") + (delimiter ?? "") + (specialCharacters ?? "");
            var result = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c == '\r' || c == '\n')
                {
                    if (removeLineEnter) result.Append(' ');
                }
                else if ((c == '-' && removeDash) || ((c == '.' || c == ',') && removeDotComa))
                    continue;
                else if (char.IsLetter(c))
                {
                    if (!removeAlpha) result.Append(c);
                }
                else if (char.IsDigit(c) || c == ' ' || keep.IndexOf(c) >= 0)
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Cuts to maxLength characters; trim also trims, fillLeft pads with zeros on the left up
        /// to maxLength. Null stays null.
        /// </summary>
        public static string FormatMaxLength(this string text, int maxLength, bool trim = false, bool fillLeft = false, bool onlyNumeric = false, bool useReplaceCode = false)
        {
            if (text == null)
                return null;
            if (onlyNumeric)
                text = RemoveSpecialCharacters(text, removeAccents: false, onlyNumeric: true);
            if (useReplaceCode)
                text = RemovePageBreak(text, " ").Replace("|", " ");
            if (trim)
                text = text.Trim();
            if (text.Length > maxLength)
                text = text.Substring(0, maxLength);
            if (trim)
                text = text.Trim();
            return fillLeft ? text.PadLeft(maxLength, '0') : text;
        }

        public static string RemoveSpaces(this string text)
        {
            return text?.Replace(" ", string.Empty);
        }

        /// <summary>
        /// CEP with mask: "01310100" gives "01310-100".
        /// </summary>
        public static string FormatZipcode(this string zipcode)
        {
            var value = GetNumericCharacters(zipcode);
            return value != null && value.Length == 8 ? value.Substring(0, 5) + "-" + value.Substring(5) : zipcode;
        }

        public static string GetNumericCharacters(this string text)
        {
            return text == null ? null : new string(text.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Document without mask: letters (upper case) and digits only.
        /// </summary>
        public static string CleanDocument(this string document)
        {
            return document == null ? null : new string(document.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// Same as CleanDocument, null becomes empty.
        /// </summary>
        public static string FixCnpjCpf(this string document)
        {
            return CleanDocument(document) ?? string.Empty;
        }

        public static string FormatCnpj(this string cnpj)
        {
            var value = CleanDocument(cnpj);
            if (string.IsNullOrEmpty(value) || value.Length != 14)
                return cnpj;
            return $"{value.Substring(0, 2)}.{value.Substring(2, 3)}.{value.Substring(5, 3)}/{value.Substring(8, 4)}-{value.Substring(12, 2)}";
        }

        public static string FormatCpf(this string cpf)
        {
            var value = CleanDocument(cpf);
            if (string.IsNullOrEmpty(value) || value.Length != 11)
                return cpf;
            return $"{value.Substring(0, 3)}.{value.Substring(3, 3)}.{value.Substring(6, 3)}-{value.Substring(9, 2)}";
        }

        public static string RemoveDiacritics(string text)
        {
            if (text == null)
                return null;
            var normalized = text.Normalize(NormalizationForm.FormD);
            var result = new StringBuilder(normalized.Length);
            foreach (var c in normalized)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    result.Append(c);
            }
            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Replaces line breaks (and tabs) with replacement.
        /// </summary>
        public static string RemovePageBreak(this string text, string replacement)
        {
            if (text == null)
                return null;
            return text.Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement).Replace("\t", replacement);
        }

        /// <summary>
        /// PNG of the QR code of text, in Base64; empty text gives an empty string.
        /// </summary>
        public static string GetBase64QrCode(string text)
        {
            return GetBase64Image(text, BarcodeFormat.QR_CODE, 250, 250);
        }

        /// <summary>
        /// PNG of the CODE-128 bar code of text (the access key), in Base64.
        /// </summary>
        public static string GetBase64Barcode(string text)
        {
            return GetBase64Image(text, BarcodeFormat.CODE_128, 500, 60);
        }

        private static string GetBase64Image(string text, BarcodeFormat format, int width, int height)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var writer = new BarcodeWriter
            {
                Format = format,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 0, PureBarcode = true }
            };
            using (var bitmap = writer.Write(text))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
