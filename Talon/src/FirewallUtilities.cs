/*
 * Checks inbound UDP firewall rules for this executable against the firewall profile of the
 * network behind the given address, and may rewrite them. The rules are matched by comparing the
 * executing assembly's path with the extension changed to exe, ignoring case. Any blocking rule
 * leaves the rules untouched and produces an error status. If some rule covers the current
 * profile, nothing changes. If all matching rules miss the profile, they are deleted and replaced
 * by one allow rule for that profile. When no rules match at all, nothing is created. The callback
 * runs at the end in every path that does not throw.
 */
using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WindowsFirewallHelper;
using QuadaLor.Core;
using QuadaLor.Ethernet;

namespace Talon
{
    static class FirewallUtilities
    {
        #region Methods

        public static void CheckRules(Ethernet ethernet, IPAddress address, Action<bool, ResultStatus> firewallCheckCompleted)
        {
            // The status starts as code 0 with no message. It stays that way when the category is
            // null, when nothing needs changing, or when a general exception is swallowed.
            ResultStatus status = new ResultStatus(0, null, 0);
            try
            {
                var category = ethernet.GetNetworkCategory(address);

                if (category != null)
                {
                    string appName = "talon.exe";
                    string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    assemblyLocation = System.IO.Path.ChangeExtension(assemblyLocation, "exe");
                    assemblyLocation = assemblyLocation.ToLower();

                    Logger.WriteLog(LogLevelEnum.Info, "Checking firewall rule for application " + assemblyLocation + ".");

                    // ApplicationName is checked for null before ToLower is called. Protocol
                    // number 17 is UDP.
                    var rules = FirewallManager.Instance.Rules.Where(o => o.ApplicationName != null &&
                           o.ApplicationName.ToLower() == assemblyLocation && o.Direction == FirewallDirection.Inbound
                           && o.Protocol.ProtocolNumber == 17).ToList();

                    Logger.WriteLog(LogLevelEnum.Info, string.Format("Found {0} rules for application and UDP.", rules.Count));

                    // Public and Private map directly, and any other category uses the Domain
                    // profile.
                    FirewallProfiles profile = category switch
                    {
                        NetworkCategory.Public => FirewallProfiles.Public,
                        NetworkCategory.Private => FirewallProfiles.Private,
                        _ => FirewallProfiles.Domain
                    };
                    var currentRules = rules.Where(o => o.Action == FirewallAction.Block).ToList();
                    if (currentRules.Count == 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, string.Format("Found {0} rules which are blocked.", currentRules.Count));
                        bool foundPermissible = false;
                        foreach (var rule in rules)
                        {
                            // A rule whose Profiles flags lack the current profile is queued for
                            // replacement. For example, on a Private network a Public-only rule is
                            // queued.
                            if ((rule.Profiles & profile) == 0)
                            {
                                currentRules.Add(rule);
                            }
                            else
                            {
                                foundPermissible = true;
                            }
                        }

                        // One rule covering the profile is enough, so the queued rules are
                        // discarded and nothing is removed or created.
                        if (foundPermissible)
                            currentRules.Clear();

                        if (foundPermissible)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, string.Format("Firewall rules are found which allows traffic for profile {0}.", profile));
                        }
                        else
                        {
                            Logger.WriteLog(LogLevelEnum.Info, string.Format("Firewall rules found are not found for profile {0}. Other rules: {1}.", profile, currentRules.Count));
                        }

                        if (currentRules.Count > 0)
                        {
                            foreach (var rule in currentRules)
                            {
                                FirewallManager.Instance.Rules.Remove(rule);
                            }
                            // The new allow rule is named "talon.exe" and takes its program path
                            // from the first removed rule. It exists only when at least one rule
                            // was removed.
                            FirewallManager.Instance.CreateApplicationRule(profile, appName, FirewallAction.Allow, currentRules.First().ApplicationName);
                            // SetError is called with code 0 here, so the status carries a message
                            // while still using code 0.
                            status.SetError(0, "Firewall rules updated!");
                        }
                    }
                    else
                    {
                        status.SetError(ErrorCodesCommonEnum.GenericError, "There exist firewall settings which blocks UDP traffic for this application!");
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Lack of permission to read or change rules ends here. The status becomes an
                // error, and the callback still runs.
                string message = "Firewall settings prevents data collection. Restart Talon with administrative privilegies once, or update firewall rules.";
                status.SetError(ErrorCodesCommonEnum.GenericError, message);
            }
            catch (Exception)
            {
            }
            if (firewallCheckCompleted != null)
                firewallCheckCompleted(true, status);
        }

        #endregion Methods
    }
}
