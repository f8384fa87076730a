/*
 * Five update-check outcomes, with default values 0 to 4 in declaration order.
 */
namespace CyraRel.Models
{
    public enum CheckUpdateStatusEnum
    {
        Updated,
        NeedUpdate,
        NeedUpdateDotNet,
        WindowsIncompatible,
        NeedWindowsServicePack
    }
}
