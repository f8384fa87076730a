/*
 * Empty base class for request models; it declares no members of its own.
 */
namespace RalsaZo.Models
{
    public class BaseRequest
    {
    }
}
