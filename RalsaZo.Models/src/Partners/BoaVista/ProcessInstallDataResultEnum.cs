/*
 * Outcome codes for processing install data; OK is 0, the default when unset.
 */
namespace RalsaZo.Models.Partners.BoaVista
{
    public enum ProcessInstallDataResultEnum
    {
        OK = 0,
        NO_DATA = 1,
        TIMEOUT = 2,
        ERROR = 3
    }
}
