/*
 * Stores the desktop client's settings as string values under one registry key in LocalMachine,
 * whose path comes from the app global configuration. Each property converts its value to and from
 * text and calls SaveRegistryKey or GetRegistryKey, so every access goes to the registry with no
 * caching. An empty or absent value reads back as the default, so saving null and clearing a value
 * look the same to a getter. Ports fall back to configured defaults, and lists, certificates and
 * objects are packed into single strings. The Windows startup entry is handled separately in the
 * Run keys.
 */
using RalsaZo.Library;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Both registry helpers take the key path from the field below, so every property depends on
    /// the global configuration being available when the class is first used.
    /// </summary>
    public static class UtilsConfiguration
    {
        /// <summary>
        /// Loaded once when the type initializes; only REGISTRY_ROOT_PATH is read from it, by the
        /// two registry helpers.
        /// </summary>
        private static Models.AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        #region Propriedades RegistryKey (que devem ser criados no instalador)
        
        public static string DesktopClientID
        {
            get => GetRegistryKey("ClientID");
            set => SaveRegistryKey("ClientID", value);
        }

        public static int InstallID
        {
            // The number is written as decimal text and parsed back on read.
            get => Parser.ToInt32(GetRegistryKey("InstallId"));
            set => SaveRegistryKey("InstallId", value.ToString());
        }

        public static string InstallationDomain
        {
            get => GetRegistryKey("InstallationDomain");
            set => SaveRegistryKey("InstallationDomain", value);
        }

        public static string FullInstallationDomain
        {
            get => GetRegistryKey("FullInstallationDomain");
            set => SaveRegistryKey("FullInstallationDomain", value);
        }

        public static string ContactEmail
        {
            get => GetRegistryKey("ContactEmail");
            set => SaveRegistryKey("ContactEmail", value);
        }

        public static DateTime? LastExecutionDate
        {
            get => Parser.ToDateTimeNullable(GetRegistryKey("LastExecutionDate"));
            // A null date saves an empty string, which GetRegistryKey reports as null, so the
            // getter returns null again; dates keep millisecond precision in the yyyy-MM-dd
            // HH:mm:ss.fff layout.
            set => SaveRegistryKey("LastExecutionDate", value == null ? null : value.Value.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        public static string LastExecutionVersion
        {
            get => GetRegistryKey("LastExecutionVersion");
            set => SaveRegistryKey("LastExecutionVersion", value);
        }

        public static string Authorization
        {
            get => GetRegistryKey("Authorization");
            set => SaveRegistryKey("Authorization", value);
        }

        public static DateTime? AuthorizationDate
        {
            get => Parser.ToDateTimeNullable(GetRegistryKey("AuthorizationDate"));
            // Same layout and null handling as LastExecutionDate.
            set => SaveRegistryKey("AuthorizationDate", value == null ? null : value.Value.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// ServicePort (Configuração externa no registro, a propriedade pode ser visualizado no arquivo App.config)
        /// </summary>
        public static int ServicePort
        {
            get
            {
                var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
                var port = Parser.ToInt32(GetRegistryKey("ServicePort"));
                // Any stored value that parses to zero or less falls back to SERVICE_DEFAULT_PORT,
                // so this getter alone cannot tell whether a port was ever saved.
                if (port <= 0) port = appGlobalConfiguration.SERVICE_DEFAULT_PORT;

                return port;
            }
            set
            {
                // Zero or negative input is not kept; the configured default is written instead,
                // so a later read never returns it.
                if (value <= 0)
                {
                    var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
                    SaveRegistryKey("ServicePort", appGlobalConfiguration.SERVICE_DEFAULT_PORT.ToString());
                }
                else
                {
                    SaveRegistryKey("ServicePort", value.ToString());
                }
            }
        }
        /// <summary>
        /// Answers what ServicePort cannot: true only when a non-empty ServicePort value is stored,
        /// even if it equals the default.
        /// </summary>
        public static bool HasServicePort()
        {
            return !String.IsNullOrEmpty(GetRegistryKey("ServicePort"));
        }

        public static string LocalServerIp
        {
            get => GetRegistryKey("LocalServerIp");
            set => SaveRegistryKey("LocalServerIp", value);
        }

        public static int LocalServerPort
        {
            get
            {
                var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
                var port = Parser.ToInt32(GetRegistryKey("LocalServerPort"));
                // Same fallback as ServicePort, using LOCAL_SERVER_DEFAULT_PORT.
                if (port <= 0) port = appGlobalConfiguration.LOCAL_SERVER_DEFAULT_PORT;

                return port;
            }
            set
            {
                if (value <= 0)
                {
                    var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
                    SaveRegistryKey("LocalServerPort", appGlobalConfiguration.LOCAL_SERVER_DEFAULT_PORT.ToString());
                }
                else
                {
                    SaveRegistryKey("LocalServerPort", value.ToString());
                }
            }
        }

        public static bool NFceOfflineEnabled
        {
            get => Parser.ToBool(GetRegistryKey("NfceOfflineEnabled"));
            // bool.ToString writes True or False.
            set => SaveRegistryKey("NfceOfflineEnabled", value.ToString());
        }

        public static long NfceOfflineNumber
        {
            get => Parser.ToInt64(GetRegistryKey("NfceOfflineNumber"));
            set => SaveRegistryKey("NfceOfflineNumber", value.ToString());
        }

        public static int NfceOfflineSerie
        {
            get => Parser.ToInt32(GetRegistryKey("NfceOfflineSerie"));
            set => SaveRegistryKey("NfceOfflineSerie", value.ToString());
        }

        public static string NfceOfflineCertificatePath
        {
            get
            {
                try
                {
                    string value = GetRegistryKey("NfceOfflineCertificatePath");
                    // Empty values become null, and the catch also returns null if reading the
                    // registry throws.
                    if (String.IsNullOrEmpty(value))
                        return null;

                    return value;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // A null assignment is ignored and leaves the stored path in place; assigning an
                // empty string stores an empty value, which the getter then reports as null.
                if (value != null)
                {
                    SaveRegistryKey("NfceOfflineCertificatePath", value);
                }
            }
        }

        public static string NfceOfflineCertificatePassword
        {
            get
            {
                try
                {
                    string value = GetRegistryKey("NfceOfflineCertificatePassword");
                    if (String.IsNullOrEmpty(value))
                        return null;

                    return value;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // As with the path, null is ignored, so the password can only be cleared by
                // assigning an empty string.
                if (value != null)
                {
                    SaveRegistryKey("NfceOfflineCertificatePassword", value);
                }
            }
        }

        public static X509Certificate2 NfceOfflineCertificate
        {
            get
            {
                try
                {
                    string value = GetRegistryKey("NfceOfflineCertificate");
                    if (String.IsNullOrEmpty(value))
                        return null;

                    X509Certificate2 certificate = new X509Certificate2();
                    // The stored text is turned back into bytes with Encoding.Default, the
                    // encoding the setter used, and then imported. Any failure, including text
                    // that does not decode to a certificate, makes the getter return null.
                    certificate.Import(Encoding.Default.GetBytes(value));

                    return certificate;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    // The certificate is exported as PFX bytes, and those bytes are stored as text
                    // through Encoding.Default, so the getter's conversion must keep matching this
                    // one.
                    string encoded = Encoding.Default.GetString(value.Export(X509ContentType.Pfx));
                    SaveRegistryKey("NfceOfflineCertificate", encoded);
                }
                else
                {
                    // Clearing saves an empty string, which the getter reads as no certificate.
                    SaveRegistryKey("NfceOfflineCertificate", null);
                }
            }
        }

        public static string SatBrand
        {
            get => GetRegistryKey("SatBrand");
            set => SaveRegistryKey("SatBrand", value);
        }

        public static RalsaZo.Library.SAT.Models.SatModelEnum SatBrandEnum
        {
            get
            {
                // Matches the stored brand text exactly and case-sensitively; for example, "Elgin
                // SAT II" gives ElginSatII, while "elgin sat ii" matches no case.
                switch (SatBrand)
                {
                    case "Sweda":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Sweda;
                    case "Bematech":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Bematech;
                    case "Bematech Sat Go":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.BematechSatGoc;
                    case "Elgin SAT I":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.ElginSatI;
                    case "Elgin SAT II":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.ElginSatII;
                    case "Elgin Smart Sat":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.ElginSmartSat;
                    case "Elgin MFE":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.ElginMfeSat;
                    case "Gertec":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Gertec;
                    case "Kryptus":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Kryptus;
                    case "Urano":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Urano;
                    case "Dimep":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Dimep;
                    case "Tanca":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Tanca;
                    case "Nitere":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Nitere;
                    case "Daruma":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Daruma;
                    case "Epson":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.Epson;
                    case "Control iD":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.ControlID;
                    case "CS Devices":
                        return RalsaZo.Library.SAT.Models.SatModelEnum.CsDevices;
                    // An unset brand (null) or unrecognized text lands here and throws, so callers
                    // reading this with no SAT configured must expect the exception.
                    default:
                        throw new ArgumentOutOfRangeException("Não foi possível encontrar a marca do SAT.");
                }
            }
        }

        public static string SatSerialNumber
        {
            get => GetRegistryKey("SatSerialNumber");
            set => SaveRegistryKey("SatSerialNumber", value);
        }

        public static string SatActivationCode
        {
            get => GetRegistryKey("SatActivationCode");
            set => SaveRegistryKey("SatActivationCode", value);
        }

        public static string SatVersion
        {
            get => GetRegistryKey("SatVersion");
            set => SaveRegistryKey("SatVersion", value);
        }

        public static Dictionary<int, string> BarTabPrinterName
        {
            get
            {
                // Stored as one string of entries joined by semicolons, one entry per printer
                // slot.
                var registryValue = GetRegistryKey("BarTabPrinterName");

                var listPrinterName = new List<string>();
                if (!string.IsNullOrEmpty(registryValue))
                    listPrinterName = registryValue.Split(';').ToList();

                // Pads to at least ten slots; if more than ten entries are stored, all of them are
                // kept.
                while (listPrinterName.Count < 10)
                    listPrinterName.Add(",");

                var dict = new Dictionary<int, string>();
                // Keys are one-based slot numbers, and any entry without a comma becomes the
                // placeholder ",". For example, a stored "A,B;X" yields 1 → "A,B", 2 → "," and 3
                // through 10 → ",".
                for (int i = 0; i < listPrinterName.Count; i++)
                    dict.Add(i + 1, listPrinterName[i].IndexOf(',') > -1 ? listPrinterName[i] : ",");

                return dict;
            }
            set
            {
                var listPrinterName = new List<string>();
                // Keys are not written; values are joined in the dictionary's enumeration order,
                // so slot numbers on read come only from each entry's position.
                foreach (var item in value)
                    listPrinterName.Add(item.Value);

                var stringValue = string.Join(";", listPrinterName);
                SaveRegistryKey("BarTabPrinterName", stringValue);
            }
        }

        public static RalsaZo.Library.Peripherals.Models.ScaleModelsEnum ScaleModel
        {
            get
            {
                // An absent value reads as an empty string and falls to the default branch.
                switch (GetRegistryKey("ScaleModel", string.Empty))
                {
                    case "UranoPOP":
                        return RalsaZo.Library.Peripherals.Models.ScaleModelsEnum.UranoPOP;
                    case "ToledoPrix":
                        return RalsaZo.Library.Peripherals.Models.ScaleModelsEnum.ToledoPrix;
                    default:
                        // Any unknown or absent name maps to Null.
                        return RalsaZo.Library.Peripherals.Models.ScaleModelsEnum.Null;
                }

            }
            set
            {
                // Writes the enum member name, which is the text matched by the cases above.
                SaveRegistryKey("ScaleModel", value.ToString());
            }
        }

        public static RalsaZo.Library.Peripherals.Models.ScaleConfiguration ScaleConfiguration
        {
            get
            {
                var registryValue = GetRegistryKey("ScaleConfiguration");
                // An absent or empty value gives null. Saving a null object stores the JSON text
                // null, which deserializes back to null.
                if (registryValue == null)
                    return null;

                return JsonConvert.DeserializeObject<RalsaZo.Library.Peripherals.Models.ScaleConfiguration>(registryValue);
            }
            set
            {
                SaveRegistryKey("ScaleConfiguration", JsonConvert.SerializeObject(value));
            }
        }

        public static bool UseWindowsCertificateInterfaceOnly
        {
            get
            {
                // Defaults to false when absent; the setter writes lowercase text, and any text
                // that does not parse also reads as false.
                var registryValue = GetRegistryKey(nameof(UseWindowsCertificateInterfaceOnly), "false");

                return bool.TryParse(registryValue, out bool result)
                    ? result : false;
            }
            set => SaveRegistryKey(nameof(UseWindowsCertificateInterfaceOnly), value.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// Indica se o CyraRel está configurado para iniciar junto do windows
        /// </summary>
        public static bool GetStartWindows()
        {
            var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            // On a 32-bit system the entry lives in the current user's Run key; on a 64-bit system
            // it lives in the 32-bit view of the machine-wide Run key. SetStartWindows writes to
            // the same places, so the two methods must stay paired.
            if (!Environment.Is64BitOperatingSystem)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    // Only the presence of a value named after APPLICATION_TITLE counts; its
                    // content is not compared with the executable path.
                    var value = key.GetValue(appGlobalConfiguration.APPLICATION_TITLE);

                    if (value == null)
                        return false;

                    return true;
                }
            }
            else
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", false))
                {
                    var value = key.GetValue(appGlobalConfiguration.APPLICATION_TITLE);

                    if (value == null)
                        return false;

                    return true;
                }
            }
        }
        /// <summary>
        /// Habilita ou Desabilita o inicio com o Windows para o CyraRel
        /// </summary>
        /// <param name="enabled">Indica se está habilitado ou não</param>
        public static void SetStartWindows(bool enabled)
        {
            var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            if (!Environment.Is64BitOperatingSystem)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    // The path is quoted so a folder with spaces stays one argument, and
                    // PARAM_SYSTEM_START follows it as a command-line argument. When disabling,
                    // DeleteValue with false does not throw if the entry is already absent.
                    if (enabled)
                        key.SetValue(appGlobalConfiguration.APPLICATION_TITLE, $"\"{Application.ExecutablePath}\" {appGlobalConfiguration.PARAM_SYSTEM_START}");
                    else
                        key.DeleteValue(appGlobalConfiguration.APPLICATION_TITLE, false);
                }
            }
            else
            {
                // Writing under LocalMachine generally needs administrator rights, unlike the
                // current-user branch.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    if (enabled)
                        key.SetValue(appGlobalConfiguration.APPLICATION_TITLE, $"\"{Application.ExecutablePath}\" {appGlobalConfiguration.PARAM_SYSTEM_START}");
                    else
                        key.DeleteValue(appGlobalConfiguration.APPLICATION_TITLE, false);
                }
            }
        }
        #endregion

        #region Métodos de manipulação RegistryKey
        /// <summary>
        /// Null becomes an empty string, which GetRegistryKey treats as absent, so saving null
        /// effectively clears a setting. Every value is written as a string (REG_SZ), and the root
        /// key is created with read-write access if it does not exist yet.
        /// </summary>
        private static void SaveRegistryKey(string name, string value)
        {
            if (value == null) value = String.Empty;

            // Open the key for writing.
            var key = Registry.LocalMachine.OpenSubKey(appGlobalConfiguration.REGISTRY_ROOT_PATH, true);
            if (key == null)
                key = Registry.LocalMachine.CreateSubKey(appGlobalConfiguration.REGISTRY_ROOT_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree);

            key.SetValue(name, value, RegistryValueKind.String);
        }
        /// <summary>
        /// Returns defaultValue when the root key or the named value is missing or its text is
        /// empty; otherwise it returns the value's text.
        /// </summary>
        private static string GetRegistryKey(string name, string defaultValue = null)
        {
            // Open the key for reading.
            var key = Registry.LocalMachine.OpenSubKey(appGlobalConfiguration.REGISTRY_ROOT_PATH, false);
            if (key == null)
                return defaultValue;

            // Indica que verificará se a propriedade existe
            object registryKey = key.GetValue(name, null);
            if (registryKey == null || string.IsNullOrEmpty(registryKey.ToString()))
                return defaultValue;
            return registryKey.ToString();
        }

        public static void SaveCertificateCollection(List<Models.Security.Certificates.SavedCertificate> savedCertificates)
        {
            // The whole list is kept as one JSON value, so each save replaces the entire
            // collection.
            var serializedCert = JsonConvert.SerializeObject(savedCertificates);
            SaveRegistryKey("FENNOVIOCertificateCollection", serializedCert);
        }

        public static List<Models.Security.Certificates.SavedCertificate> GetSavedCertificates()
        {
            // With nothing stored, the default "[]" yields an empty list rather than null.
            var serializedCert = GetRegistryKey("FENNOVIOCertificateCollection", defaultValue:"[]");
            return JsonConvert.DeserializeObject<List<Models.Security.Certificates.SavedCertificate>>(serializedCert);
        }
        #endregion
    }
}
