/*
 * Holds one client installation's settings, copied from an InstallSummaryInfo plus a token, and
 * derives from them a time zone and the current local time. The private constructor and private
 * setters leave the factories Create and CreateFake as the ways to build it. SegmentId, Segment
 * and StockLocation stay open to change, and SourceId can be changed through
 * SetSourceIdWhiteLabel. Both factories pass the time zone name through GetTimezoneNameByOS before
 * storing it, and TimeZone and GetNow read that stored name later.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Models.Common
{
    public class InstallAttributes
    {
        public int ClientId { get; private set; }
        public string Domain { get; private set; }
        public DateTime? DeletedDate { get; private set; }

        public int SourceId { get; private set; }
        public string Source { get; private set; }

        public int SegmentId { get; set; }
        public string Segment { get; set; }

        public string BankPersonal { get; private set; }
        public string BankCompany { get; private set; }
        public bool Confirmed { get; private set; }
        public int Days { get; private set; }

        public string TimeZoneName { get; private set; }
        public string Token { get; private set; }

        /// <summary>
        /// True only when SourceId is one of the fixed ids listed; it is recomputed on each read,
        /// so SetSourceIdWhiteLabel changes the result.
        /// </summary>
        public bool IsWhiteLabel => SourceId == 35 || SourceId == 46 || SourceId == 47 || SourceId == 57 || SourceId == 64 || SourceId == 67 || SourceId == 74 || SourceId == 78 || SourceId == 79 || SourceId == 82 || SourceId == 83 || SourceId == 88 || SourceId == 89 || SourceId == 93 || SourceId == 94 || SourceId == 100 || SourceId == 103;

        /// <summary>
        /// This System.TimeZoneInfo object was configured by the Admin
        /// </summary>
        public TimeZoneInfo ConfiguredTimeZone
        {
            // Looks the stored name up directly with FindSystemTimeZoneById, which throws when no
            // system zone has that id; unlike TimeZone it ignores DayLightSavingTime.
            get
            {
                if (TimeZoneName == null)
                    return null;

                return TimeZoneInfo.FindSystemTimeZoneById(TimeZoneName);
            }
        }

        /// <summary>
        /// This System.TimeZoneInfo object was configured by the Admin
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get
            {
                if (TimeZoneName == null)
                    return null;

                // Unlike ConfiguredTimeZone, passes the DayLightSavingTime flag along with the
                // name to the library lookup.
                return GetClientTimeZone(TimeZoneName, DayLightSavingTime);
            }
        }

        public bool DayLightSavingTime { get; private set; }
        public object StockLocation { get; set; }

        private InstallAttributes()
        {
        }

        public static InstallAttributes Create(InstallSummaryInfo installSummaryInfo, string token)
        {
            if (installSummaryInfo == null)
                throw new ArgumentException("installSummaryInfo");

            // Token is set only here; CreateFake leaves it null.
            return new InstallAttributes
            {
                ClientId = installSummaryInfo.InstallID,
                Domain = installSummaryInfo.Domain,
                DeletedDate = installSummaryInfo.DeletedDate,
                SourceId = installSummaryInfo.SourceID,
                Source = installSummaryInfo.SourceName,
                SegmentId = installSummaryInfo.SegmentID,
                Segment = installSummaryInfo.SegmentName,
                BankPersonal = installSummaryInfo.BankPersonal,
                BankCompany = installSummaryInfo.BankCompany,
                Confirmed = installSummaryInfo.IsConfirmed,
                Days = installSummaryInfo.InstallDays,
                TimeZoneName = GetTimezoneNameByOS(installSummaryInfo.TimeZoneName),
                DayLightSavingTime = installSummaryInfo.DayLightSavingTime,
                Token = token
            };
        }

        /// <summary>
        /// Builds an instance from the given id and domain plus fixed values, with no summary or
        /// token, so Token stays null.
        /// </summary>
        public static InstallAttributes CreateFake(int installID = 0, string domain = "")
        {
            return new InstallAttributes
            {
                ClientId = installID,
                Domain = domain,
                DeletedDate = null,
                SourceId = 1,
                Source = "RalsaZo",
                SegmentId = 12,
                Segment = "Cafés, Bares e restaurantes",
                BankPersonal = null,
                BankCompany = null,
                Confirmed = true,
                Days = 200,
                TimeZoneName = GetTimezoneNameByOS(string.Empty),
                DayLightSavingTime = true,
            };
        }

        public DateTime GetNow()
        {
            // When no time zone name is stored, TimeZone is null and the machine's local zone is
            // used instead. The current UTC instant is converted, so whenever a client zone is set
            // the result does not depend on the server's own zone.
            var timeZone = this.TimeZone == null ? TimeZoneInfo.Local : this.TimeZone;
            return TimeZoneInfo.ConvertTime(DateTime.UtcNow, timeZone);
        }

        public override string ToString()
        {
            return string.Format("InstallAttributes (ClientId={0}, Domain={1})", this.ClientId, this.Domain);
        }

        private static TimeZoneInfo GetClientTimeZone(string timeZoneName, bool dayLightSavingTime)
        {
            return RalsaZo.Library.DateFunctions.GetClientTimeZone(timeZoneName, dayLightSavingTime);
        }

        public static string GetTimezoneNameByOS(string timezoneName)
        {
            return RalsaZo.Library.DateFunctions.GetTimezoneNameByOS(timezoneName);
        }

        /// <summary>
        /// The only way to change SourceId after creation; it also changes what IsWhiteLabel
        /// returns.
        /// </summary>
        public void SetSourceIdWhiteLabel(int sourceId)
        {
            this.SourceId = sourceId;
        }
    }
}
