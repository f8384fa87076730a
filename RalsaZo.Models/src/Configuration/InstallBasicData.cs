/*
 * Holds an install's numeric ID, its domain string and its source ID.
 */
namespace RalsaZo.Models.Configuration
{
    public class InstallBasicData
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public int SourceID { get; set; }

    }
}
