/*
 * Payload for saving one desktop log entry in the ERP. It pairs the entry with the installation id
 * and authorization.
 */
namespace RalsaZo.Models.CyraRel
{
    /// <summary>
    /// Evento do CyraRel gravado no ERP (/CyraRel/SaveDesktopLog)
    /// </summary>
    public class SaveDesktopLogParameter
    {
        public int InstallID { get; set; }
        public string Authorization { get; set; }
        public DesktopLog DesktopLog { get; set; }

        public SaveDesktopLogParameter()
        {
        }

        /// <summary>
        /// Assigns the three arguments unchanged and performs no validation.
        /// </summary>
        public SaveDesktopLogParameter(int installID, string authorization, DesktopLog desktopLog)
        {
            this.InstallID = installID;
            this.Authorization = authorization;
            this.DesktopLog = desktopLog;
        }
    }
}
