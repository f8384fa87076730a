/*
 * Pairs an install ID with a name.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class CompanyDataClientType
    {
        public int InstallID { get; set; }
        public string Name { get; set; }
    }
}
