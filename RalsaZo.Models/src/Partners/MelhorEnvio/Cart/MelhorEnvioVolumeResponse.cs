/*
 * Declares an empty class that holds no data and defines no behaviour.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Cart
{
    public class MelhorEnvioVolumeResponse
    {
    }
}
