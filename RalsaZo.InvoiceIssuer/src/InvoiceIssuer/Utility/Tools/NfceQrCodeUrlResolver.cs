/*
 * Looks up the NFC-e QR code URL and QR code form URL for a state and environment from a per-state
 * JSON file. The overload without a directory reads from SoapClient/config beside the executing
 * assembly. Both return false with empty outputs when the state is blank, the file is absent or no
 * entry has both URLs.
 */
using System;
using System.IO;
using System.Linq;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using Newtonsoft.Json;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class NfceQrCodeUrlResolver
    {
        public static bool TryResolve(
            string stateUF,
            EnumEnvironment environment,
            out string urlQRCode,
            out string urlQRCodeForm)
        {
            var configDirectory = Path.Combine(
                IOTools.GetExecutableFolderPath(),
                "SoapClient",
                "config");

            return TryResolve(configDirectory, stateUF, environment, out urlQRCode, out urlQRCodeForm);
        }

        public static bool TryResolve(
            string configDirectory,
            string stateUF,
            EnumEnvironment environment,
            out string urlQRCode,
            out string urlQRCodeForm)
        {
            urlQRCode = string.Empty;
            urlQRCodeForm = string.Empty;

            if (string.IsNullOrWhiteSpace(stateUF))
                return false;

            // The state code is trimmed and upper-cased into the file name, so " sp" reads
            // NFCESP400.json.
            var configurationPath = Path.Combine(configDirectory, $"NFCE{stateUF.Trim().ToUpperInvariant()}400.json");

            if (!File.Exists(configurationPath))
                return false;

            var webservice = JsonConvert.DeserializeObject<Webservice>(File.ReadAllText(configurationPath));
            // Any environment other than Production reads the homologation list.
            var environments = environment == EnumEnvironment.Production
                ? webservice?.production
                : webservice?.homologation;

            // The first entry with both URLs non-empty wins; entries with only one URL are
            // skipped.
            var selectedEnvironment = environments?.FirstOrDefault(x =>
                !string.IsNullOrEmpty(x.urlQRCode) && !string.IsNullOrEmpty(x.urlQRCodeForm));

            if (selectedEnvironment == null)
                return false;

            urlQRCode = selectedEnvironment.urlQRCode;
            urlQRCodeForm = selectedEnvironment.urlQRCodeForm;

            return true;
        }
    }
}
