/*
 * Agency data: an int Codigo and a DV string, shaped like Account.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Agency
    {
        public int Codigo { get; set; }
        public string DV { get; set; }
    }
}
