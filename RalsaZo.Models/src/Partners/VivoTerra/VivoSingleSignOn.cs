/*
 * Groups three integer identifiers and one string identifier into a single value passed between
 * callers.
 */
namespace RalsaZo.Models.Partners.VivoTerra
{
    public class VivoSingleSignOn
    {
        public int InstallID { get; set; }
        public int UserID { get; set; }
        public int SourceID { get; set; }
        public string ItemID { get; set; }
    }
}
