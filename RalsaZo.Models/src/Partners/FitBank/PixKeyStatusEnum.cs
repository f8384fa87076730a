/*
 * Pix key lifecycle states 0 to 8; Created is 0, the default value.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum PixKeyStatusEnum
    {
        Created = 0,
        Registering = 1,
        Registered = 2,
        Disabled = 3,
        Canceled = 4,
        Error = 5,
        Claiming = 6,
        ErrorOwnership = 7,
        ErrorPortability = 8,
    }
}
