/*
 * Input checks: whether any of several strings is missing, and whether a 12- or 13-digit EAN has
 * an accepted GS1 prefix and a correct check digit. IsEanValid calls IsValidGs1Prefix first and
 * computes the checksum only when the prefix passes.
 */
namespace RalsaZo.Utils
{
    public static class ValidUtils
    {
        /// <summary>
        /// Returns true as soon as any argument is null or empty, and false when there are no
        /// arguments. For example, ("a", "", "b") gives true after the second item.
        /// </summary>
        public static bool IsNullOrEmpty(params string[] str)
        {
            bool result = false;

            foreach (var item in str)
            {
                if (result)
                    break;

                result = string.IsNullOrEmpty(item);
            }

            return result;
        }


        /// <summary>
        /// Expects digits only. After trimming, fewer than three characters make Substring throw
        /// and non-digits in the prefix make int.Parse throw. Any length below 13 other than 12
        /// throws an index error while digits are read, and characters past the thirteenth are
        /// ignored.
        /// </summary>
        public static bool IsEanValid(string ean)
        {
            ean = ean.Trim();


            // For 12-digit input the prefix is taken as "0" plus the first two digits, and the
            // code is then padded with a leading zero to thirteen digits for the checksum.
            if (IsValidGs1Prefix(ean.Length == 12 ? "0" + ean.Substring(0, 2) : ean.Substring(0, 3)) == false)
                return false;

            // Padding puts the check digit at index 12 for both accepted lengths, so one loop
            // handles both.
            if (ean.Length == 12)
                ean = "0" + ean;


            var total = 0;
            var fator = 1;

            // Weights alternate 1,3,1,... from the first of the twelve digits.
            for (int i = 0; i < 12; i++)
            {
                total += (ean[i] - '0') * fator;

                fator = fator == 3 ? 1 : 3; //Inverte o fator
            }

            // Worked example for 4006381333931: the weighted sum of the first twelve digits is 89,
            // 89 % 10 = 9, and 10 - 9 = 1, which matches the last digit 1. The outer % 10 turns a
            // sum ending in 0 into check digit 0 rather than 10.
            var dv = (10 - (total % 10)) % 10;

            return dv == (ean[12] - '0');
        }

        public static bool IsValidGs1Prefix(string prefix)
        {
            // int.Parse throws on non-numeric text, and leading zeros vanish, so "001" becomes 1.
            var prefixNumber = int.Parse(prefix);

            //REGIÃO GS1
            if (0 < prefixNumber && prefixNumber < 140)
                return true;

            // Every range uses strict bounds and excludes its endpoints. The check above accepts 1
            // to 139 and this one accepts 200 to 380. A padded 12-digit code starting with "00"
            // gives prefix 0, which is rejected.
            if (199 < prefixNumber && prefixNumber < 381)
                return true;

            if (prefixNumber == 383)
                return true;

            if (prefixNumber == 385)
                return true;

            if (prefixNumber == 387)
                return true;

            if (prefixNumber == 389)
                return true;

            if (399 < prefixNumber && prefixNumber < 441)
                return true;

            if (449 < prefixNumber && prefixNumber < 472)
                return true;

            if (473 < prefixNumber && prefixNumber < 510)
                return true;

            if (519 < prefixNumber && prefixNumber < 522)
                return true;

            if (527 < prefixNumber && prefixNumber < 532)
                return true;

            if (prefixNumber == 535)
                return true;

            if (538 < prefixNumber && prefixNumber < 550)
                return true;

            if (prefixNumber == 560)
                return true;

            if (568 < prefixNumber && prefixNumber < 580)
                return true;

            if (prefixNumber == 590)
                return true;

            if (prefixNumber == 594)
                return true;

            if (598 < prefixNumber && prefixNumber < 602)
                return true;

            // Values between adjacent ranges, such as 602, 612 and 623, match no check and fall
            // through to false.
            if (602 < prefixNumber && prefixNumber < 612)
                return true;

            if (612 < prefixNumber && prefixNumber < 623)
                return true;

            if (623 < prefixNumber && prefixNumber < 632)
                return true;

            if (639 < prefixNumber && prefixNumber < 650)
                return true;

            if (689 < prefixNumber && prefixNumber < 710)
                return true;

            if (728 < prefixNumber && prefixNumber < 747)
                return true;

            if (prefixNumber == 750)
                return true;

            if (753 < prefixNumber && prefixNumber < 756)
                return true;

            if (757 < prefixNumber && prefixNumber < 772)
                return true;

            if (prefixNumber == 773)
                return true;

            if (prefixNumber == 775)
                return true;

            if (777 < prefixNumber && prefixNumber < 781)
                return true;

            if (prefixNumber == 784)
                return true;

            if (prefixNumber == 786)
                return true;

            if (788 < prefixNumber && prefixNumber < 791)
                return true;

            if (799 < prefixNumber && prefixNumber < 851)
                return true;

            if (857 < prefixNumber && prefixNumber < 861)
                return true;

            if (prefixNumber == 865)
                return true;

            if (866 < prefixNumber && prefixNumber < 881)
                return true;

            if (882 < prefixNumber && prefixNumber < 886)
                return true;

            if (prefixNumber == 888)
                return true;

            if (prefixNumber == 890)
                return true;

            if (892 < prefixNumber && prefixNumber < 895)
                return true;

            if (prefixNumber == 896)
                return true;

            if (898 < prefixNumber && prefixNumber < 920)
                return true;

            if (929 < prefixNumber && prefixNumber < 953)
                return true;

            if (prefixNumber == 955)
                return true;

            if (prefixNumber == 958)
                return true;

            if (959 < prefixNumber && prefixNumber < 970)
                return true;

            if (976 < prefixNumber && prefixNumber < 984)
                return true;

            // Any value matched by none of the checks, including 0, negatives and anything above
            // 983, is rejected.
            return false;
        }
    }
}
