// Stand-in for WindowsFirewallHelper's FirewallManager, IFirewallRule and their enums (WindowsFirewallHelper
// library, not served by the package registry here), as far as Talon's FirewallUtilities uses them.
// There is no Windows Firewall on Linux: the rule list starts empty (no rule allows or blocks anything) and
// only holds what is added to it. As in the library, CreateApplicationRule makes a rule; Rules.Add registers it.
using System.Collections.Generic;

namespace WindowsFirewallHelper
{
    /// <summary>
    /// Direction of the traffic a rule applies to.
    /// </summary>
    public enum FirewallDirection
    {
        Inbound,
        Outbound
    }

    /// <summary>
    /// What a rule does with matching traffic.
    /// </summary>
    public enum FirewallAction
    {
        Block,
        Allow
    }

    /// <summary>
    /// Network profiles a rule applies to.
    /// </summary>
    [System.Flags]
    public enum FirewallProfiles
    {
        Domain = 1,
        Private = 2,
        Public = 4
    }

    /// <summary>
    /// An IP protocol by its number (6 TCP, 17 UDP, 256 any).
    /// </summary>
    public class FirewallProtocol
    {
        public FirewallProtocol(int protocolNumber)
        {
            ProtocolNumber = protocolNumber;
        }

        public static FirewallProtocol Any { get; } = new FirewallProtocol(256);

        public int ProtocolNumber { get; }
    }

    /// <summary>
    /// A firewall rule.
    /// </summary>
    public interface IFirewallRule
    {
        string Name { get; set; }
        string ApplicationName { get; set; }
        FirewallDirection Direction { get; set; }
        FirewallProtocol Protocol { get; set; }
        FirewallAction Action { get; set; }
        FirewallProfiles Profiles { get; set; }
    }

    /// <summary>
    /// The firewall and its rules.
    /// </summary>
    public interface IFirewall
    {
        ICollection<IFirewallRule> Rules { get; }

        IFirewallRule CreateApplicationRule(FirewallProfiles profiles, string name, FirewallAction action, string filename);
    }

    /// <summary>
    /// Access to the firewall of this computer.
    /// </summary>
    public static class FirewallManager
    {
        public static IFirewall Instance { get; } = new Firewall();

        private class Rule : IFirewallRule
        {
            public string Name { get; set; }
            public string ApplicationName { get; set; }
            public FirewallDirection Direction { get; set; }
            public FirewallProtocol Protocol { get; set; }
            public FirewallAction Action { get; set; }
            public FirewallProfiles Profiles { get; set; }
        }

        private class Firewall : IFirewall
        {
            public ICollection<IFirewallRule> Rules { get; } = new List<IFirewallRule>();

            // An application rule for inbound traffic of any protocol (not yet in the rule list).
            public IFirewallRule CreateApplicationRule(FirewallProfiles profiles, string name, FirewallAction action, string filename)
            {
                return new Rule
                {
                    Name = name,
                    ApplicationName = filename,
                    Direction = FirewallDirection.Inbound,
                    Protocol = FirewallProtocol.Any,
                    Action = action,
                    Profiles = profiles
                };
            }
        }
    }
}
