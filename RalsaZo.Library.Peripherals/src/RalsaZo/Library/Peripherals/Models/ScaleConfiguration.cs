/*
 * Holds the serial port used to configure a scale, plus an empty product type.
 */
namespace RalsaZo.Library.Peripherals.Models
{
    public class ScaleConfiguration
    {
        public string? SerialPort { get; set; }
    }

    public class ScaleLoadProduct
    {
    }
}
