/*
 * Six service states, LocalServerStatus's members without ErrorIP; NotInitialized is 0.
 */
namespace CyraRel.Models
{
    public enum MainServiceStatus
    {
        NotInitialized,
        Starting,
        NotConfigured,
        ErrorStartService,
        ErrorCheckService,
        Running
    }
}
