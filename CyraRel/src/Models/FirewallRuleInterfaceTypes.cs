/*
 * Four interface scopes; All is 0 and therefore the default.
 */
namespace CyraRel.Models
{
    public enum FirewallRuleInterfaceTypes
    {
        All,
        Domain,
        Private,
        Public
    }
}
