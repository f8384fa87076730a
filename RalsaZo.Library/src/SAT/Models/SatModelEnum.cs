/*
 * Implicit values run from 0 for the first member to 16 for the last; inserting or reordering
 * members renumbers those after the change.
 */
namespace RalsaZo.Library.SAT.Models
{
    /// <summary>
    /// Marcas de equipamento SAT-CF-e
    /// </summary>
    public enum SatModelEnum
    {
        Sweda,
        Bematech,
        BematechSatGoc,
        ElginSatI,
        ElginSatII,
        ElginSmartSat,
        ElginMfeSat,
        Gertec,
        Kryptus,
        Urano,
        Dimep,
        Tanca,
        Nitere,
        Daruma,
        Epson,
        ControlID,
        CsDevices
    }
}
