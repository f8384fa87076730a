/*
 * Pairs an integer signature ID with a phone number held as text.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreSubscriberPhone
    {
        public int SignatureID { get; set; }
        public string Phone { get; set; }
    }
}
