/*
 * Holds only an error description; no code or status is kept.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipError
    {
        public string description { get; set; }
    }
}
