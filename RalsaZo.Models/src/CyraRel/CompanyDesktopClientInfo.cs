/*
 * Plain data holder for one install's desktop client settings: install ID and domain, a version
 * string, an enabled flag and port, an A1Enabled flag, and a local server IP and port. Nothing is
 * validated or defaulted.
 */
namespace RalsaZo.Models.CyraRel
{
    public class CompanyDesktopClientInfo
    {
        public int InstallID { get; set; }
        public string InstallDomain { get; set; }
        public string Version { get; set; }
        public bool Enabled { get; set; }
        public int Port { get; set; }
        public bool A1Enabled { get; set; }
        public string LocalServerIp { get; set; }
        public int LocalServerPort { get; set; }

        public CompanyDesktopClientInfo()
        {
        }

        /// <summary>
        /// Copies each argument to the property of the same name, unchanged.
        /// </summary>
        public CompanyDesktopClientInfo(int installID, string installDomain, string version, bool enabled, int port, bool a1Enabled, string localServerIp, int localServerPort)
        {
            this.InstallID = installID;
            this.InstallDomain = installDomain;
            this.Version = version;
            this.Enabled = enabled;
            this.Port = port;
            this.A1Enabled = a1Enabled;
            this.LocalServerIp = localServerIp;
            this.LocalServerPort = localServerPort;
        }
    }
}
