/*
 * Resolves a configured time zone name to a TimeZoneInfo on any OS. GetClientTimeZone first passes
 * the name through GetTimezoneNameByOS, which maps Windows IDs to IANA IDs on other systems, then
 * looks the zone up. It may swap the result for a fixed-offset zone when daylight saving time is
 * turned off.
 */
using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Library
{
    /// <summary>
    /// The time zone an install is configured with, on Windows and on other systems.
    /// </summary>
    public static class DateFunctions
    {
        /// <summary>
        /// With dayLightSavingTime left true the zone is used as the system defines it.
        /// </summary>
        public static TimeZoneInfo GetClientTimeZone(string timeZoneName, bool dayLightSavingTime = true)
        {
            timeZoneName = GetTimezoneNameByOS(timeZoneName);

            var configuredTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);

            // Reached only when three things hold: the zone has DST rules, the caller passed
            // false, and the machine's local clock is in DST now. Otherwise the system zone is
            // returned as found.
            if (configuredTimeZone.SupportsDaylightSavingTime)
                if (!dayLightSavingTime)
                    if (DateTime.Now.IsDaylightSavingTime()) //Mudar para horario de verao porque nao tem horario de verao este ano
                    {
                        var configuredCurrentDate = TimeZoneInfo.ConvertTime(DateTime.Now, configuredTimeZone);

                        var dateOffset = new DateTimeOffset(configuredCurrentDate, configuredTimeZone.GetUtcOffset(configuredCurrentDate));
                        var timeSpan = dateOffset.Offset;
                        // Takes one hour off the zone's current offset: with a current offset of
                        // -02:00, the custom zone is fixed at -03:00.
                        timeSpan = timeSpan.Add(new TimeSpan(-1, 0, 0));

                        // The custom zone has no adjustment rules, so its offset never changes
                        // over the year.
                        var noDaylightSavingTimezone = TimeZoneInfo.CreateCustomTimeZone("NoDaylightSavingTime", timeSpan, "NoDaylightSavingTime", "NoDaylightSavingTime");
                        configuredTimeZone = noDaylightSavingTimezone;
                    }

            return configuredTimeZone;
        }

        public static string GetTimezoneNameByOS(string timezoneName)
        {
            if (string.IsNullOrEmpty(timezoneName))
                timezoneName = "E. South America Standard Time";

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return timezoneName;
            else
            {
                // Any name outside the three listed, the default Windows ID included, maps to
                // America/Sao_Paulo.
                switch (timezoneName)
                {
                    case "Mid-Atlantic Standard Time":
                        return "America/Noronha";
                    case "Central Brazilian Standard Time":
                        return "America/Cuiaba";
                    case "Eastern Standard Time":
                        return "America/Rio_Branco";
                    default:
                        return "America/Sao_Paulo";
                }
            }
        }
    }
}
