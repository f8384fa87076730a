/*
 * Request recording one user's agreement to a single contract, with device type, platform and
 * model.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class AgreePostRequest
    {
        public string contractId { get; set; }

        public DeviceType deviceType { get; set; }

        public Plataform platform { get; set; }

        public string model { get; set; }

        public string userId { get; set; }
    }
}
