/*
 * Empty response base in the root namespace; other namespaces here declare their own, unrelated
 * BaseResponse types.
 */
namespace RalsaZo.Models
{
    public class BaseResponse
    {
    }
}
