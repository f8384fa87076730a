/*
 * Holds one printer's name and display name, and whether it is the default or a network printer.
 */
namespace CyraRel.Models
{
    /// <summary>
    /// Impressora instalada no Windows
    /// </summary>
    public class PrinterInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsDefault { get; set; }

        public bool IsNetworkPrinter { get; set; }
    }
}
