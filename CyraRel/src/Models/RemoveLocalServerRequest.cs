/*
 * Carries only the inherited installation fields needed to remove the local server.
 */
namespace CyraRel.Models
{
    public class RemoveLocalServerRequest : BaseRequest
    {
    }
}
