/*
 * Plain data record for one desktop log entry of an install: its date, a numeric log type ID,
 * current and last-run version and date, and the reporting machine's IP, client ID, operating
 * system, name and HasDotNet47 flag. Values are stored exactly as passed.
 */
using System;

namespace RalsaZo.Models.CyraRel
{
    public class DesktopLog
    {

        public int InstallID { get; set; }
        public DateTime Date { get; set; }
        public int DesktopLogTypeID { get; set; }
        public string Version { get; set; }
        public string LastExecutionVersion { get; set; }
        /// <summary>
        /// Nullable, so an entry can carry no previous run date.
        /// </summary>
        public DateTime? LastExecutionDate { get; set; }
        public string Ip { get; set; }
        public string ClientID { get; set; }
        public string OperationSystem { get; set; }
        public string MachineName { get; set; }
        public bool HasDotNet47 { get; set; }

        public DesktopLog()
        {
        }

        /// <summary>
        /// Assigns all eleven arguments one to one; nothing is checked.
        /// </summary>
        public DesktopLog(int installID, DateTime date, int desktopLogTypeID, string version, string lastExecutionVersion, DateTime? lastExecutionDate, string ip, string clientID, string operationSystem, string machineName, bool hasDotNet47)
        {
            this.InstallID = installID;
            this.Date = date;
            this.DesktopLogTypeID = desktopLogTypeID;
            this.Version = version;
            this.LastExecutionVersion = lastExecutionVersion;
            this.LastExecutionDate = lastExecutionDate;
            this.Ip = ip;
            this.ClientID = clientID;
            this.OperationSystem = operationSystem;
            this.MachineName = machineName;
            this.HasDotNet47 = hasDotNet47;
        }

    }
}
