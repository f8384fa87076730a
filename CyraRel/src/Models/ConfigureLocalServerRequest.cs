/*
 * Carries only the inherited installation and authorization fields and adds none of its own.
 */
namespace CyraRel.Models
{
    public class ConfigureLocalServerRequest : BaseRequest
    {
    }
}
