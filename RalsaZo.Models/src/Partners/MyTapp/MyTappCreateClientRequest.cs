/*
 * Wraps one ClientMyTapp under a client property for sending.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateClientRequest
    {
        public ClientMyTapp client { get; set; }
    }
}
