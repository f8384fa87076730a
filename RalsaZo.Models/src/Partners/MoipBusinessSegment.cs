/*
 * Business segment reference carried by its numeric Id only, nested in MoipCompany.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipBusinessSegment
    {
        public int Id { get; set; }
    }
}
