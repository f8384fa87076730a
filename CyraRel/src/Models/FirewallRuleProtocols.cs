/*
 * Protocol choices with explicit values: Any 0, Tcp 1, Udp 2.
 */
namespace CyraRel.Models
{
    public enum FirewallRuleProtocols
    {
        Any = 0,
        Tcp = 1,
        Udp = 2
    }
}
