/*
 * Holds one client's identity, device and contact data; birthdate is a string, and is_foreign is
 * nullable, so null means not given rather than false.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class ClientMyTapp
    {
        public string document { get; set; }
        public string device_id { get; set; }
        public string birthdate { get; set; }
        public string name { get; set; }
        public string surname { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string gender { get; set; }
        public bool? is_foreign { get; set; }
    }
}
