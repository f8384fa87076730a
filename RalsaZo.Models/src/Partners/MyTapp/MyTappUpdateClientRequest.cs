/*
 * Wraps the one ClientMyTapp that an update request sends in its client property.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappUpdateClientRequest
    {
        public ClientMyTapp client { get; set; }
    }
}
