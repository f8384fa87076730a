/*
 * Holds a quota and a balance, both as whole numbers.
 */
namespace RalsaZo.Models.Partners
{
    public class ZenviaUser
    {
        public int Quota { get; set; }

        public int Balance { get; set; }
    }
}
