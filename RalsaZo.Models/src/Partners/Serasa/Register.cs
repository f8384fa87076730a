/*
 * Registration payload pairing a SerasaBusiness with a SerasaUser.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class Register
    {
        public SerasaBusiness Business { get; set; }
        public SerasaUser User { get; set; }
    }
}
