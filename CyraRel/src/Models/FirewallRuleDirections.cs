/*
 * Three direction values; None is 0, so an unset field reads as None.
 */
namespace CyraRel.Models
{
    public enum FirewallRuleDirections
    {
        None,
        In,
        Out
    }
}
