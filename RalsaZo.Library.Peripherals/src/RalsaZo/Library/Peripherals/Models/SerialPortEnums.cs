namespace RalsaZo.Library.Peripherals.Models
{
    // Codes that P05.DLL's AbrePorta takes for speed, data bits and parity.
    public enum SerialPortSpeedEnum
    {
        Speed_4800 = 1
    }

    public enum SerialPortDataBitsEnum
    {
        DataBits_7 = 0
    }

    public enum SerialPortParityEnum
    {
        Paridad_EVEN = 2
    }
}
