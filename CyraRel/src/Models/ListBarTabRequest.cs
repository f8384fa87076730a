/*
 * Has no fields of its own; bar tabs are listed for the inherited installation.
 */
namespace CyraRel.Models
{
    public class ListBarTabRequest : BaseRequest
    {
    }
}
