/*
 * Wraps a single email address string.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaEmail
    {
        public string Email { get; set; }
    }
}
