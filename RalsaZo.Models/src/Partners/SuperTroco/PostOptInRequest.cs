/*
 * Opt-in models. The request names a user, a contract term code, and the device type, platform and
 * model. A success response wraps a string result, and a failure response lists errors with a
 * success flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class PostOptInRequest
    {
        public string userIdentifier { get; set; }

        public string contractTermCode { get; set; }

        public DeviceType deviceType { get; set; }

        public Plataform plataform { get; set; }

        public string model { get; set; }
    }

    public class PostOptInResponse
    {
        public StringResultDataPost data { get; set; }

        public bool success { get; set; }
    }

    public class PostOptInError
    {
        public System.Collections.Generic.List<DharmaError> errors { get; set; }

        public bool success { get; set; }
    }

}
