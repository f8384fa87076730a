/*
 * Ways a TEF confirmation is made: automatically or manually.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFConfirmationType
    {
        Automatic,
        Manual
    }
}
