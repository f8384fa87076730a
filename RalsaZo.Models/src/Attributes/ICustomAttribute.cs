/*
 * Empty marker interface; implementers provide no members.
 */
namespace RalsaZo.Models.Attributes
{
    public interface ICustomAttribute
    {
    }
}
