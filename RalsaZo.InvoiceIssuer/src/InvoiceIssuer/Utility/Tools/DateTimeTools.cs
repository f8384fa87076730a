/*
 * Gives the current wall-clock time for a Brazilian state code and formats times with the matching
 * fixed UTC offset. The offset is -05:00 for AC, -04:00 for AM, RO, RR, MS and MT, and -03:00 for
 * any other code. GetNow shifts UTC by a fixed number of hours, GetNowByTimeZone converts through
 * the system time zone database, and GetFormattedNow only appends the offset text to a time it is
 * given.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class DateTimeTools
    {
        /// <summary>
        /// stateUF is upper-cased and trimmed before matching, so " mt" behaves as MT, and a null
        /// code throws. AddHours keeps the Kind of UtcNow, so the result's Kind still says Utc
        /// although the clock value is local.
        /// </summary>
        public static DateTime GetNow(string stateUF, bool isEventDate = false)
        {
            var timeNow = DateTime.UtcNow;

            //-03:00 [Horário de Brasília --- UTC-03]
            //-04:00 [Amazonas, Rondônia, Roraima, Mato Grosso do Sul e Mato Grosso] -- UTC-04 
            //-05:00 [Acre] -- UTC-05

            switch (stateUF.ToUpper().Trim())
            {
                case "AM":
                case "RO":
                case "RR":
                case "MS":
                case "MT":
                    timeNow = timeNow.AddHours(-4); //utc-4
                    break;

                case "AC":
                    timeNow = timeNow.AddHours(-5); //utc-5
                    break;

                default:
                    timeNow = timeNow.AddHours(-3); //utc-3
                    break;
            }

            //Adiciona 1 minuto para a data do evento para que ela sempre seja maior que da nota.
            return isEventDate ? timeNow.AddMinutes(1) : timeNow;
        }

        public static DateTime GetNowByTimeZone(string stateUF, bool isEventDate = false)
        {
            var nowUTC = DateTime.UtcNow;

            var brazilTimeZoneId = string.Empty;

            switch (stateUF.ToUpper().Trim())
            {
                case "AC":
                    brazilTimeZoneId = "SA Pacific Standard Time"; //utc-5
                    break;

                case "AM":
                case "RO":
                case "RR":
                case "MS":
                case "MT":
                    brazilTimeZoneId = "SA Western Standard Time"; //utc-4
                    break;

                default:
                    brazilTimeZoneId = "E. South America Standard Time"; //utc-3
                    break;
            }

            // FindSystemTimeZoneById throws when the ID is not present in the host's time zone
            // data.
            TimeZoneInfo localTimeZone = TimeZoneInfo.FindSystemTimeZoneById(brazilTimeZoneId);
            DateTime brazilNow = TimeZoneInfo.ConvertTimeFromUtc(nowUTC, localTimeZone);

            return isEventDate ? brazilNow.AddMinutes(1) : brazilNow;
        }

        /// <summary>
        /// No conversion happens here: dateNow is printed as is, so 14:30 with "AC" becomes
        /// ...T14:30:00-05:00 whatever zone dateNow was taken in.
        /// </summary>
        public static string GetFormattedNow(string stateUF, DateTime dateNow)
        {
            switch (stateUF.ToUpper().Trim())
            {
                case "AM":
                case "RO":
                case "RR":
                case "MS":
                case "MT":
                    return $"{dateNow:yyyy-MM-ddTHH:mm:ss}-04:00";

                case "AC":
                    return $"{dateNow:yyyy-MM-ddTHH:mm:ss}-05:00";

                default:
                    return $"{dateNow:yyyy-MM-ddTHH:mm:ss}-03:00";
            }
        }
    }
}
