/*
 * Holds the install, user and source ids plus a text item id.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoSingleSignOn
    {
        public int InstallID { get; set; }

        public int UserID { get; set; }

        public int SourceID { get; set; }

        public string ItemID { get; set; }
    }
}
