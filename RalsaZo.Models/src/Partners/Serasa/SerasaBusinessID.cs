/*
 * Wraps a single business identifier string.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaBusinessID
    {
        public string Id { get; set; }
    }
}
