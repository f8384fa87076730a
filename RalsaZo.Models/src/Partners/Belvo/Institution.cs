/*
 * Institution name and type strings nested inside an account.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class Institution
    {
        public string name { get; set; }
        public string type { get; set; }
    }
}
