/*
 * Carries only the inherited installation and authorization fields.
 */
namespace CyraRel.Models
{
    public class ShowConfigRequest : BaseRequest
    {
    }
}
