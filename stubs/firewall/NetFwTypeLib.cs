// Stand-in for the Windows Firewall COM type library (NetFwTypeLib, HNetCfg.FwPolicy2/FWRule): the interfaces and enums UtilsFirewall calls.
using System.Collections;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    /// <summary>
    /// The real enum also has NET_FW_PROFILE2_ALL (0x7FFFFFFF), which is missing here.
    /// </summary>
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4
    }

    public interface INetFwRule
    {
        NET_FW_ACTION_ Action { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        int Protocol { get; set; }
        string ApplicationName { get; set; }
        string LocalPorts { get; set; }
        string RemotePorts { get; set; }
        string InterfaceTypes { get; set; }
        int Profiles { get; set; }
        bool Enabled { get; set; }
    }

    /// <summary>
    /// The real INetFwRules also has Count and Item(name), which this stub leaves out.
    /// </summary>
    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}
