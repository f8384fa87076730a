/*
 * Checks and formats Brazilian identifiers. The CPF, CNPJ, IE and zip code checks strip the input
 * to its digits through Text.GetNumericCharacters, then test length, fixed prefixes and check
 * digits. The formatters strip digits the same way and return the input untouched when the digit
 * count doesn't fit. Check digits come from shared helpers: Digits turns the string into numbers,
 * W writes a weight list inline and Sum weights the leading digits. Mod11, Mod11Low and Check then
 * turn the sum into one digit, each with its own rule for the edge remainders.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalsaZo.Library
{
    /// <summary>
    /// Brazilian documents: CPF, CNPJ, state registration (IE, by the SINTEGRA rules of each
    /// state), zip code, state abbreviation, e-mail and phone.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// The 27 abbreviations IsValidAddressUf accepts, matched exactly after the input is
        /// trimmed and upper-cased.
        /// </summary>
        private static readonly string[] States = { "AC", "AL", "AP", "AM", "BA", "CE", "DF", "ES", "GO", "MA", "MT", "MS", "MG", "PA", "PB", "PR", "PE", "PI", "RJ", "RN", "RS", "RO", "RR", "SC", "SP", "SE", "TO" };

        public static bool IsCpf(string cpf)
        {
            string digits = Text.GetNumericCharacters(cpf);
            // Strings of one repeated digit, such as "11111111111", would pass both check digits,
            // so they are rejected before any arithmetic.
            if (digits == null || digits.Length != 11 || digits.Distinct().Count() == 1)
                return false;
            int[] d = digits.Select(c => c - '0').ToArray();
            // The tenth digit is checked over the first nine, and the eleventh over the first ten,
            // which include the tenth.
            return d[9] == CpfDigit(d, 9) && d[10] == CpfDigit(d, 10);
        }

        private static int CpfDigit(int[] d, int length)
        {
            int sum = 0;
            for (int i = 0; i < length; i++)
                sum += d[i] * (length + 1 - i);
            int r = sum % 11;
            // Sum 295 leaves 9, giving 2. Remainders 0 and 1 give 0, so the result is always a
            // single digit.
            return r < 2 ? 0 : 11 - r;
        }

        public static bool IsCnpj(string cnpj)
        {
            string digits = Text.GetNumericCharacters(cnpj);
            // As with CPF, a string of one repeated digit is rejected before the check digits are
            // computed.
            if (digits == null || digits.Length != 14 || digits.Distinct().Count() == 1)
                return false;
            int[] d = Digits(digits);
            // The first check digit weighs the first 12 digits with 5..2 then 9..2. The second
            // weighs 13 digits, including the first check digit.
            return d[12] == Mod11(d, 12, new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }) && d[13] == Mod11(d, 13, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
        }

        /// <summary>
        /// A CNPJ held as a number lost its leading zeros; they are put back before the check.
        /// </summary>
        public static bool IsCnpj(long cnpj)
        {
            // The zero placeholders pad to 14 places, so 191 becomes "00000000000191". A value
            // with more than 14 digits keeps them all and fails the length check.
            return IsCnpj(cnpj.ToString("00000000000000"));
        }

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            return Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool IsValidZipcode(string zipcode)
        {
            string digits = Text.GetNumericCharacters(zipcode);
            // "01310-100" reduces to "01310100" and passes. Among eight-digit strings only
            // "00000000" is turned away.
            return digits != null && digits.Length == 8 && digits != "00000000";
        }

        public static bool IsValidAddressUf(string uf)
        {
            // Trimming and invariant upper-casing let " sp" match, while null gives false.
            return uf != null && States.Contains(uf.Trim().ToUpperInvariant());
        }

        public static string FormatCpf(string cpf)
        {
            string d = Text.GetNumericCharacters(cpf);
            // Convert.ToUInt64 drops leading zeros and the zero placeholders put them back; the
            // backslashes make the dots and dash literal. So "01234567890" becomes
            // "012.345.678-90".
            return d != null && d.Length == 11 ? Convert.ToUInt64(d).ToString(@"000\.000\.000\-00") : cpf;
        }

        public static string FormatCnpj(string cnpj)
        {
            string d = Text.GetNumericCharacters(cnpj);
            // Same approach for CNPJ: "11222333000181" becomes "11.222.333/0001-81".
            return d != null && d.Length == 14 ? Convert.ToUInt64(d).ToString(@"00\.000\.000\/0000\-00") : cnpj;
        }

        public static string FormatZipcode(string zipcode)
        {
            string d = Text.GetNumericCharacters(zipcode);
            // "01310100" becomes "01310-100".
            return d != null && d.Length == 8 ? d.Substring(0, 5) + "-" + d.Substring(5) : zipcode;
        }

        public static string FormatPhone(string phone)
        {
            string d = Text.GetNumericCharacters(phone);
            if (d == null)
                return phone;
            // Ten digits read as a two-digit area code plus an eight-digit number: "1134567890"
            // gives "(11) 3456-7890".
            if (d.Length == 10)
                return string.Format("({0}) {1}-{2}", d.Substring(0, 2), d.Substring(2, 4), d.Substring(6));
            // Eleven digits take a five-digit first block: "11934567890" gives "(11) 93456-7890".
            if (d.Length == 11)
                return string.Format("({0}) {1}-{2}", d.Substring(0, 2), d.Substring(2, 5), d.Substring(7));
            // Without an area code, eight digits give "3456-7890" and nine give "93456-7890".
            if (d.Length == 8)
                return d.Substring(0, 4) + "-" + d.Substring(4);
            if (d.Length == 9)
                return d.Substring(0, 5) + "-" + d.Substring(5);
            // Any other digit count returns the original input, not the stripped digits.
            return phone;
        }

        /// <summary>
        /// No registration: nothing written, or "ISENTO" (exempt).
        /// </summary>
        public static bool IsIeEmpty(this string ie)
        {
            // The comparison is trimmed and case-insensitive, so " isento " counts as empty.
            return string.IsNullOrWhiteSpace(ie) || ie.Trim().ToUpperInvariant() == "ISENTO";
        }

        /// <summary>
        /// Whether the state registration is valid for the state: its length, its fixed prefix
        /// and its check digits. "ISENTO" is valid in every state.
        /// </summary>
        public static bool IsIe(this string uf, string ie)
        {
            // Called on the state abbreviation, as "SP".IsIe(ie). A blank state or blank
            // registration is rejected first.
            if (string.IsNullOrWhiteSpace(uf) || string.IsNullOrWhiteSpace(ie))
                return false;
            // ISENTO is accepted before the state is examined, so even an abbreviation no case
            // handles returns true.
            if (ie.Trim().ToUpperInvariant() == "ISENTO")
                return true;
            uf = uf.Trim().ToUpperInvariant();
            // The rural flag has to be read before digit stripping removes the leading P. It only
            // matters in the SP case.
            bool rural = uf == "SP" && ie.Trim().ToUpperInvariant().StartsWith("P");
            string s = Text.GetNumericCharacters(ie);
            // Input with no digits at all fails here, so no branch works on an empty array.
            if (string.IsNullOrEmpty(s))
                return false;
            int[] d = Digits(s);
            int n = d.Length;

            // Each case tests the digit count and, for some states, a fixed prefix, then compares
            // the check digits. An abbreviation with no case falls to default and is rejected.
            switch (uf)
            {
                case "AC":
                    // AC and DF: 13 digits with two Mod11 check digits. The second one's sum also
                    // covers the first check digit.
                    return n == 13 && s.StartsWith("01") && d[11] == Mod11(d, 11, W(4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2)) && d[12] == Mod11(d, 12, W(5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2));
                case "DF":
                    return n == 13 && s.StartsWith("07") && d[11] == Mod11(d, 11, W(4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2)) && d[12] == Mod11(d, 12, W(5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2));
                case "AL":
                    // Multiplying by 10 before mod 11, then taking mod 10, turns a remainder of 10
                    // into 0. Sum 100 gives 1000 % 11 = 10, then 0.
                    return n == 9 && s.StartsWith("24") && d[8] == (Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2)) * 10 % 11) % 10;
                case "AP":
                    {
                        if (n != 9 || !s.StartsWith("03"))
                            return false;
                        long number = long.Parse(s.Substring(0, 8));
                        int p = 0, dd = 0;
                        // The two ranges of the first eight digits set the added constant p and
                        // the digit dd used when the result is 11. Outside both ranges both stay
                        // 0.
                        if (number >= 3000001 && number <= 3017000) { p = 5; dd = 0; }
                        else if (number >= 3017001 && number <= 3019022) { p = 9; dd = 1; }
                        int digit = 11 - (p + Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2))) % 11;
                        // A result of 10 becomes 0, and 11 becomes dd.
                        if (digit == 10) digit = 0;
                        else if (digit == 11) digit = dd;
                        return d[8] == digit;
                    }
                case "AM":
                    {
                        if (n != 9)
                            return false;
                        int sum = Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                        // Sums below 11 use 11 - sum directly, so sum 7 gives 4. Otherwise
                        // remainders 0 and 1 give 0 and the rest 11 - remainder, so sum 50 leaves
                        // 6 and gives 5.
                        int digit = sum < 11 ? 11 - sum : (sum % 11 <= 1 ? 0 : 11 - sum % 11);
                        return d[8] == digit;
                    }
                case "BA":
                    return IsIeBahia(s, d);
                case "CE":
                case "PB":
                case "PI":
                case "SE":
                    // CE, PB, PI and SE share one rule: nine digits with a Mod11 check digit,
                    // where 10 and 11 become 0.
                    return n == 9 && d[8] == Mod11(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                case "ES":
                case "MA":
                case "PA":
                case "SC":
                    // The four states share the Mod11Low rule. Only MA and PA add a prefix, tested
                    // before the length.
                    if (uf == "MA" && !s.StartsWith("12")) return false;
                    if (uf == "PA" && !s.StartsWith("15")) return false;
                    return n == 9 && d[8] == Mod11Low(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                case "GO":
                    {
                        // The prefix must be 10, 11 or 15, or the first digit must be 2.
                        if (n != 9 || !(s.StartsWith("10") || s.StartsWith("11") || s.StartsWith("15") || s[0] == '2'))
                            return false;
                        int r = Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2)) % 11;
                        long number = long.Parse(s.Substring(0, 8));
                        // Remainder 0 gives 0. Remainder 1 gives 1 only when the first eight
                        // digits fall inside the tested range, else 0. Other remainders give 11 -
                        // r.
                        int digit = r == 0 ? 0 : r == 1 ? (number >= 10103105 && number <= 10119997 ? 1 : 0) : 11 - r;
                        return d[8] == digit;
                    }
                case "MT":
                    {
                        if (n > 11)
                            return false;
                        // Shorter registrations are left-padded with zeros to 11 digits so the
                        // weights always line up from the right; the last digit is the check
                        // digit.
                        int[] p = Digits(s.PadLeft(11, '0'));
                        return p[10] == Mod11Low(p, 10, W(3, 2, 9, 8, 7, 6, 5, 4, 3, 2));
                    }
                case "MS":
                    {
                        if (n != 9 || !(s.StartsWith("28") || s.StartsWith("50")))
                            return false;
                        int r = Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2)) % 11;
                        // Remainder 1 would give 10, which becomes 0, as remainder 0 does.
                        int digit = r == 0 ? 0 : (11 - r > 9 ? 0 : 11 - r);
                        return d[8] == digit;
                    }
                case "MG":
                    {
                        if (n != 13)
                            return false;
                        // A zero goes in after the first three digits, building 12 digits from the
                        // first 11. The check digits at positions 11 and 12 are left out.
                        int[] e = Digits(s.Substring(0, 3) + "0" + s.Substring(3, 8));
                        int sum = 0;
                        for (int i = 0; i < 12; i++)
                        {
                            // Weights alternate 1, 2, starting with 1. A two-digit product adds
                            // its own digits, so 7 * 2 = 14 counts as 5.
                            int product = e[i] * (i % 2 == 0 ? 1 : 2);
                            sum += product / 10 + product % 10;
                        }
                        // The distance up to the next multiple of ten: sum 37 gives 40 - 37 = 3,
                        // and sum 40 gives 0.
                        int first = (sum + 9) / 10 * 10 - sum;
                        // The second check digit weighs the original twelve digits, including the
                        // first check digit at position 11.
                        return d[11] == first && d[12] == Mod11Low(d, 12, W(3, 2, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2));
                    }
                case "PR":
                    // Ten digits: the ninth is checked over the first eight, and the tenth over
                    // the first nine.
                    return n == 10 && d[8] == Mod11Low(d, 8, W(3, 2, 7, 6, 5, 4, 3, 2)) && d[9] == Mod11Low(d, 9, W(4, 3, 2, 7, 6, 5, 4, 3, 2));
                case "PE":
                    if (n == 14)
                    {
                        // The 14-digit form drops a result above 9 by 10, so 10 becomes 0 and 11
                        // becomes 1.
                        int digit = 11 - Sum(d, 13, W(5, 4, 3, 2, 1, 9, 8, 7, 6, 5, 4, 3, 2)) % 11;
                        return d[13] == (digit > 9 ? digit - 10 : digit);
                    }
                    // The nine-digit form has two check digits. The second one's sum covers the
                    // first eight digits, the first check digit included.
                    return n == 9 && d[7] == Mod11Low(d, 7, W(8, 7, 6, 5, 4, 3, 2)) && d[8] == Mod11Low(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                case "RJ":
                    // Eight digits, with one check digit computed over the first seven.
                    return n == 8 && d[7] == Mod11Low(d, 7, W(2, 7, 6, 5, 4, 3, 2));
                case "RN":
                    // The prefix is tested before the length. The nine- and ten-digit forms use
                    // the same times-10 scheme as AL.
                    if (!s.StartsWith("20")) return false;
                    if (n == 9) return d[8] == (Sum(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2)) * 10 % 11) % 10;
                    if (n == 10) return d[9] == (Sum(d, 9, W(10, 9, 8, 7, 6, 5, 4, 3, 2)) * 10 % 11) % 10;
                    return false;
                case "RS":
                    // Ten digits, with a Mod11 check digit over the first nine using weights 2,
                    // then 9..2.
                    return n == 10 && d[9] == Mod11(d, 9, W(2, 9, 8, 7, 6, 5, 4, 3, 2));
                case "RO":
                    if (n == 14)
                    {
                        // The 14-digit form works like PE's: a result above 9 drops by 10.
                        int digit = 11 - Sum(d, 13, W(6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2)) % 11;
                        return d[13] == (digit > 9 ? digit - 10 : digit);
                    }
                    if (n == 9)
                    {
                        // The nine-digit form skips the first three digits and weighs only the
                        // next five.
                        int digit = 11 - Sum(d.Skip(3).ToArray(), 5, W(6, 5, 4, 3, 2)) % 11;
                        return d[8] == (digit > 9 ? digit - 10 : digit);
                    }
                    return false;
                case "RR":
                    // Weights ascend 1..8 and the sum is taken mod 9, so the check digit is the
                    // remainder itself, 0 to 8.
                    return n == 9 && s.StartsWith("24") && d[8] == Sum(d, 8, W(1, 2, 3, 4, 5, 6, 7, 8)) % 9;
                case "SP":
                    if (rural)
                        return n == 12 && d[8] == Sum(d, 8, W(1, 3, 4, 5, 6, 7, 8, 10)) % 11 % 10;
                    // Otherwise the ninth digit is checked over the first eight and the twelfth
                    // over the first eleven. Each uses the remainder mod 11, with 10 becoming 0.
                    return n == 12 && d[8] == Sum(d, 8, W(1, 3, 4, 5, 6, 7, 8, 10)) % 11 % 10 && d[11] == Sum(d, 11, W(3, 2, 10, 9, 8, 7, 6, 5, 4, 3, 2)) % 11 % 10;
                case "TO":
                    if (n == 9)
                        return d[8] == Mod11Low(d, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                    // In the 11-digit form, the pair at indexes 2 and 3 must be one of the listed
                    // codes. That pair is then left out of the sum.
                    if (n == 11 && new[] { "01", "02", "03", "99" }.Contains(s.Substring(2, 2)))
                    {
                        int[] e = Digits(s.Substring(0, 2) + s.Substring(4, 6));
                        // e holds the first two digits plus the six after the pair, and the result
                        // is compared with the last digit, d[10].
                        return d[10] == Mod11Low(e, 8, W(9, 8, 7, 6, 5, 4, 3, 2));
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Bahia: 8 or 9 digits; the second check digit comes first and enters the first one's
        /// sum; the digit that decides modulo 10 or 11 is the first (8 digits) or the second (9).
        /// </summary>
        private static bool IsIeBahia(string s, int[] d)
        {
            // Called from IsIe with s already reduced to digits and d built from it.
            int n = d.Length;
            if (n != 8 && n != 9)
                return false;
            // body counts the digits before the two check digits: 6 or 7.
            int body = n - 2;
            int key = n == 8 ? d[0] : d[1];
            // Key digits 0 to 5 and 8 select modulo 10; 6, 7 and 9 select modulo 11.
            bool mod10 = key == 0 || key == 1 || key == 2 || key == 3 || key == 4 || key == 5 || key == 8;
            // Weights descend to 2: for 8 digits, 7, 6, 5, 4, 3, 2.
            int[] w2 = Enumerable.Range(2, body).Reverse().ToArray();
            int second = Check(Sum(d, body, w2), mod10);
            // The second check digit is appended to the body, so the first check digit's sum
            // covers it with weights one longer (8..2 for 8 digits).
            int[] withSecond = d.Take(body).Concat(new[] { second }).ToArray();
            int[] w1 = Enumerable.Range(2, body + 1).Reverse().ToArray();
            int first = Check(Sum(withSecond, body + 1, w1), mod10);
            // The first check digit sits at n - 2 and the second at the end, the reverse of the
            // order they are computed in.
            return d[n - 2] == first && d[n - 1] == second;
        }

        private static int Check(int sum, bool mod10)
        {
            // Modulo 10: sum 123 gives 7, and sum 120 gives 0.
            if (mod10)
                return sum % 10 == 0 ? 0 : 10 - sum % 10;
            int r = sum % 11;
            // Modulo 11: remainders 0 and 1 give 0, so sum 50 leaves 6 and gives 5.
            return r <= 1 ? 0 : 11 - r;
        }

        private static int[] W(params int[] weights)
        {
            // Returns its arguments as an array so each call site can write its weight list
            // inline.
            return weights;
        }

        private static int[] Digits(string digits)
        {
            // Each character maps to its offset from '0', so the string is expected to hold only
            // digits.
            return digits.Select(c => c - '0').ToArray();
        }

        private static int Sum(int[] d, int length, int[] weights)
        {
            int sum = 0;
            // Only the first length entries of d and weights are used, so both need at least that
            // many.
            for (int i = 0; i < length; i++)
                sum += d[i] * weights[i];
            return sum;
        }

        /// <summary>11 - (sum mod 11), where 10 and 11 give 0.</summary>
        private static int Mod11(int[] d, int length, int[] weights)
        {
            // Sum 100 leaves 1, giving 10, which becomes 0. Sum 105 leaves 6, giving 5.
            int digit = 11 - Sum(d, length, weights) % 11;
            return digit >= 10 ? 0 : digit;
        }

        /// <summary>Remainder 0 or 1 gives 0, else 11 - remainder.</summary>
        private static int Mod11Low(int[] d, int length, int[] weights)
        {
            int r = Sum(d, length, weights) % 11;
            // Sum 101 leaves 2, giving 9.
            return r <= 1 ? 0 : 11 - r;
        }
    }
}
