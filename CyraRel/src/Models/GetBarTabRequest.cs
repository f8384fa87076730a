/*
 * Request for a single bar tab, chosen by its number.
 */
namespace CyraRel.Models
{
    public class GetBarTabRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }
    }
}
