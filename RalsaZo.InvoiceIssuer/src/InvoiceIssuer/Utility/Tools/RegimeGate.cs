/*
 * Decides whether a tax rule applies for a CRT code at a named site. Sites listed in an
 * environment variable switch from always-true to the CRT-based result. Sites that are not listed
 * keep returning true and write a one-time alert to standard error when the CRT-based answer would
 * differ. Unrecognized names in the variable are also alerted once, and a process-wide dictionary
 * records what has already been alerted.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class RegimeGate
    {
        public const string EnforceSitesVariable = "REGIME_GATE_ENFORCE_SITES";

        public const string DivergenceAlert = "REGIME_GATE_DIVERGENCE";

        internal static readonly string[] KnownSites = new string[]
        {
            "TaxCalculation.ValidateIrpj",
            "TaxCalculation.ValidateCsll",
            "TaxCalculation.ValidateInss",
            "TaxCalculation.CalculateIrpj",
            "TaxCalculation.CalculateInss",
            "ValidationTax.MatrixFilter",
            "AutonomousNFe.IcmsUfDest"
        };

        private static readonly ConcurrentDictionary<string, bool> Reported = new ConcurrentDictionary<string, bool>();

        public static bool Applies(int crt, string site)
        {
            return Applies(crt, site, Environment.GetEnvironmentVariable(EnforceSitesVariable), Console.Error);
        }

        /// <summary>
        /// Example: crt 1 at "ValidationTax.MatrixFilter" returns false when that name is in
        /// enforceSites; otherwise it returns true and writes a single alert line for that site and
        /// CRT. crt 3 returns true either way, with no alert.
        /// </summary>
        internal static bool Applies(int crt, string site, string enforceSites, TextWriter alertOutput)
        {
            var simplified = crt != 1 && crt != 4;

            ReportUnknownNames(enforceSites, alertOutput);

            if (IsEnforced(site, enforceSites))
                return simplified;

            if (!simplified && Reported.TryAdd(site + "|" + crt, true) && alertOutput != null)
                alertOutput.WriteLine($"{DivergenceAlert} site={site} crt={crt} legacy=true corrected=false");

            return true;
        }

        /// <summary>
        /// Names are split on commas or semicolons, trimmed and compared ignoring case.
        /// </summary>
        internal static bool IsEnforced(string site, string enforceSites)
        {
            if (string.IsNullOrWhiteSpace(enforceSites) || string.IsNullOrWhiteSpace(site))
                return false;

            var names = enforceSites
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim());

            return names.Any(x => string.Equals(x, site, StringComparison.OrdinalIgnoreCase));
        }

        private static void ReportUnknownNames(string enforceSites, TextWriter alertOutput)
        {
            if (string.IsNullOrWhiteSpace(enforceSites))
                return;

            var names = enforceSites
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim());

            foreach (var name in names)
            {
                if (name.Length == 0)
                    continue;

                if (KnownSites.Any(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)))
                    continue;

                // The "?|" key prefix keeps unknown-name entries apart from site|crt entries in
                // the shared dictionary.
                if (Reported.TryAdd("?|" + name, true) && alertOutput != null)
                    alertOutput.WriteLine($"{DivergenceAlert}_CONFIG nome \"{name}\" na {EnforceSitesVariable} não é um dos pontos conhecidos");
            }
        }

        /// <summary>
        /// Clearing lets previously reported alerts be written again.
        /// </summary>
        internal static void ResetReported() => Reported.Clear();
    }
}
