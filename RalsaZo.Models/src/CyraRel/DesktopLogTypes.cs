/*
 * Desktop log event kinds; ApplicationStarted, at 1, is the only one.
 */
namespace RalsaZo.Models.CyraRel
{
    public enum DesktopLogTypes
    {
        ApplicationStarted = 1
    }
}
