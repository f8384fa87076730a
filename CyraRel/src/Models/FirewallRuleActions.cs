/*
 * Two rule actions, with Allow as 0 and Block as 1.
 */
namespace CyraRel.Models
{
    public enum FirewallRuleActions
    {
        Allow,
        Block
    }
}
