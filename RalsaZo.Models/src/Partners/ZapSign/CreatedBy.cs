/*
 * Creator reference holding only an email, serialized under the key email.
 */
namespace RalsaZo.Models.Partners.ZapSign
{
    public class CreatedBy
    {
        public string email { get; set; }
    }
}
