/*
 * Describes one Windows Firewall rule: its action, name, description, direction, protocol, program
 * path, local and remote port ranges kept as plain strings, and interface type.
 */
namespace CyraRel.Models
{
    /// <summary>
    /// Regra de permissão do Firewall do Windows
    /// </summary>
    public class FirewallRule
    {
        public FirewallRuleActions Action { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FirewallRuleDirections Direction { get; set; }
        public FirewallRuleProtocols Protocol { get; set; }
        public string ApplicationPath { get; set; }
        public string LocalPortsRange { get; set; }
        public string RemotePortsRange { get; set; }
        public FirewallRuleInterfaceTypes InterfaceType { get; set; }
    }
}
