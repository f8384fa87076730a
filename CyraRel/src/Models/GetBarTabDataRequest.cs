/*
 * Has no fields of its own; the inherited installation fields select which data is returned.
 */
namespace CyraRel.Models
{
    public class GetBarTabDataRequest : BaseRequest
    {
    }
}
