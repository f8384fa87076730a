/*
 * Holds one permission byte for a page and profile pair, using compact short IDs.
 */
namespace RalsaZo.Models.Security
{
    public class InstallPermission
    {
        public short PageId { get; set; }
                
        public short ProfileId { get; set; }
                
        public byte Permission { get; set; }
    }
}
