using NetFwTypeLib;
using System;

namespace CyraRel
{
    /// <summary>
    /// Classe responsável por manipular as configurações de firewall do Windows
    /// </summary>
    public static class UtilsFirewall
    {
        /// <summary>
        /// Cria as configurações de permissão de acesso ao firewall do Windows
        /// </summary>
        /// <param name="forceRecreate">Indica se é para forçar a recriação das regras de permissão (true = remove e cria, false = apenas se não existir cria)</param>
        public static void ConfigureCyraRel(bool forceRecreate = false)
        {
            // Creates or refreshes the single inbound TCP rule named after the application.
            var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

            var ruleName = appGlobalConfiguration.APPLICATION_TITLE;
            var description = $"Libera acesso para o {appGlobalConfiguration.APPLICATION_TITLE}";

            var hasRule = CheckHasRule(ruleName);
            // Without forceRecreate an existing rule is left unchanged, even if its ports differ
            // from the list below.
            if (hasRule && !forceRecreate)
                return;

            if (hasRule)
                RemoveRule(ruleName);

            var wcfRule = new Models.FirewallRule
            {
                Direction = Models.FirewallRuleDirections.In,
                Name = ruleName,
                Description = description,
                Protocol = Models.FirewallRuleProtocols.Tcp,
                LocalPortsRange = "9002,9003,10323,10324,11428,11429"
            };
            AddRule(wcfRule);

            Utils.Log.WriteInformation($"Permissão adicionada no Firewall do Windows com sucesso -- {ruleName}", null, null);
        }

        /// <summary>
        /// Adiciona uma regra de permissão de acesso no firewall do Windows
        /// </summary>
        /// <param name="configuration">Configuração da regra de permissão a ser adicionada</param>
        public static void AddRule(Models.FirewallRule configuration)
        {
            // Get a Type that represents HNetCfg.FwRule (object).
            Type ruleObject = Type.GetTypeFromProgID("HNetCfg.FWRule");

            // Now we create a new FWRule object with Activator.CreateInstance.
            INetFwRule rule = (INetFwRule)Activator.CreateInstance(ruleObject);

            // And lastly we set all the outstanding pieces of information before 
            // we add it to the ruleset object.

            // Action
            rule.Action = GetAction(configuration.Action);

            // Name
            if (string.IsNullOrEmpty(configuration.Name))
                throw new ArgumentException("Invalid name");
            // Windows allows several rules with the same name, so adding without removing first
            // would create duplicates.
            rule.Name = configuration.Name;

            // Description
            if (!string.IsNullOrEmpty(configuration.Description))
                rule.Description = configuration.Description;

            // Direction  
            if (configuration.Direction == Models.FirewallRuleDirections.None)
                throw new ArgumentException("Invalid Direction");
            rule.Direction = GetDirection(configuration.Direction);

            // Protocol 
            rule.Protocol = (int)GetProtocol(configuration.Protocol);

            if ((!string.IsNullOrEmpty(configuration.ApplicationPath)))
                rule.ApplicationName = configuration.ApplicationPath;

            // Ports
            if ((!string.IsNullOrEmpty(configuration.LocalPortsRange)) || (!string.IsNullOrEmpty(configuration.RemotePortsRange)))
            {
                // Configure ports
                if (configuration.Protocol == Models.FirewallRuleProtocols.Any)
                    throw new ArgumentException("Protocol required");

                if (!string.IsNullOrEmpty(configuration.LocalPortsRange))
                    rule.LocalPorts = configuration.LocalPortsRange;
                if (!string.IsNullOrEmpty(configuration.RemotePortsRange))
                    rule.RemotePorts = configuration.RemotePortsRange;
            }

            // Interface Types
            rule.InterfaceTypes = GetInterfaceType(configuration.InterfaceType);
            if (configuration.InterfaceType == Models.FirewallRuleInterfaceTypes.Domain)
                rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN;
            else if (configuration.InterfaceType == Models.FirewallRuleInterfaceTypes.Private)
                rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
            else if (configuration.InterfaceType == Models.FirewallRuleInterfaceTypes.Public)
                rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;

            // Enabled
            rule.Enabled = true;

            // Now add the rule.
            // Get a Type containing the Firewall Policy manager.
            Type firewallPolicyObject = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

            // Add a new rule to the fw manager.
            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(firewallPolicyObject);

            // The rule only takes effect once it is added to the policy. The caller needs
            // administrator rights.
            firewallPolicy.Rules.Add(rule);
        }
        /// <summary>
        /// Remove uma regra de permissão de acesso no firewall do Windows
        /// </summary>
        /// <param name="ruleName">Nome da regra a ser removida</param>
        public static void RemoveRule(string ruleName)
        {
            // Get a Type containing the Firewall Policy manager.
            Type firewallPolicyObject = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(firewallPolicyObject);

            INetFwRules rules = firewallPolicy.Rules;
            foreach (INetFwRule rule in rules)
            {
                // Name matching ignores case. Remove deletes by name, so the loop may call it more
                // than once for duplicate names while it is still enumerating the collection.
                if (String.Equals(rule.Name, ruleName, StringComparison.CurrentCultureIgnoreCase))
                {
                    firewallPolicy.Rules.Remove(ruleName);
                }
            }
        }
        /// <summary>
        /// Verifica se existe a regra de acesso no firewall do Windows
        /// </summary>
        /// <param name="ruleName">Nome da regra a ser verificada</param>
        /// <returns></returns>
        public static bool CheckHasRule(string ruleName)
        {
            // Get a Type containing the Firewall Policy manager.
            Type firewallPolicyObject = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(firewallPolicyObject);

            INetFwRules rules = firewallPolicy.Rules;
            foreach (INetFwRule rule in rules)
            {
                if (String.Equals(rule.Name, ruleName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Returns on the first name match, ignoring case.
                    return true;
                }
            }

            return false;
        }

        #region Métodos privados
        private static NET_FW_ACTION_ GetAction(Models.FirewallRuleActions action)
        {
            switch (action)
            {
                case Models.FirewallRuleActions.Allow:
                    return NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                case Models.FirewallRuleActions.Block:
                    return NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                default:
                    throw new InvalidOperationException("Invalid action");
            }
        }

        private static NET_FW_RULE_DIRECTION_ GetDirection(Models.FirewallRuleDirections direction)
        {
            switch (direction)
            {
                case Models.FirewallRuleDirections.In:
                    return NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                case Models.FirewallRuleDirections.Out:
                    return NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                default:
                    throw new InvalidOperationException("Invalid direction");
            }
        }

        private static NET_FW_IP_PROTOCOL_ GetProtocol(Models.FirewallRuleProtocols protocol)
        {
            switch (protocol)
            {
                case Models.FirewallRuleProtocols.Tcp:
                    return NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                case Models.FirewallRuleProtocols.Udp:
                    return NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                case Models.FirewallRuleProtocols.Any:
                    return NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;
                default:
                    throw new InvalidOperationException("Invalid protocol");
            }
        }

        /// <summary>
        /// These strings are the interface type values that INetFwRule.InterfaceTypes accepts.
        /// Domain, Private and Public are profiles, not interface types: AddRule sets them in
        /// Profiles, and the rule applies to all interfaces.
        /// </summary>
        private static string GetInterfaceType(Models.FirewallRuleInterfaceTypes interfaceType)
        {
            switch (interfaceType)
            {
                case Models.FirewallRuleInterfaceTypes.All:
                case Models.FirewallRuleInterfaceTypes.Domain:
                case Models.FirewallRuleInterfaceTypes.Private:
                case Models.FirewallRuleInterfaceTypes.Public:
                    return "All";
                default:
                    throw new InvalidOperationException("Invalid interface type");
            }
        }
        #endregion
    }
}
