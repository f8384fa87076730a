/*
 * Read-only description of a PKCS #11 token. Its time is given both as a raw string and as a
 * nullable DateTime, and Flags combines PKCS11TokenFlag bits.
 */
using System;

namespace RalsaZo.Interfaces.Security.Certificates
{
    public interface IPKCS11TokenInformation
    {
        string SerialNumber { get; }
        string Model { get; }
        string ManufacturerId { get; }
        string Label { get; }
        string UtcTimeString { get; }
        DateTime? UtcTime { get; }
        ulong MinPinLen { get; }
        ulong MaxPinLen { get; }
        string FirmwareVersion { get; }
        string HardwareVersion { get; }
        PKCS11TokenFlag Flags { get; }
    }
}
