// Stand-in for WMI (System.Management) under Mono, where it is not implemented: "SELECT * from Win32_Printer" answered from the CUPS printers System.Drawing.Printing sees.
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (queryString.IndexOf("Win32_Printer", StringComparison.OrdinalIgnoreCase) < 0)
                throw new NotSupportedException(queryString);

            var defaultPrinter = new PrinterSettings().PrinterName;
            var printers = new List<ManagementObject>();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                // Network is always false here, unlike WMI for network printers.
                printers.Add(new ManagementObject(new Dictionary<string, object>
                {
                    { "Name", printerName },
                    { "Default", printerName == defaultPrinter },
                    { "Network", false }
                }));
            }
            return new ManagementObjectCollection(printers);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            // Unknown names give null here; System.Management throws ManagementException.
            return properties.TryGetValue(propertyName, out value) ? value : null;
        }
    }
}
