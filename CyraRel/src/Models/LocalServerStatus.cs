/*
 * Seven server states; NotInitialized is 0, the default, and Running is 6.
 */
namespace CyraRel.Models
{
    public enum LocalServerStatus
    {
        NotInitialized,
        Starting,
        NotConfigured,
        ErrorStartService,
        ErrorCheckService,
        ErrorIP,
        Running
    }
}
