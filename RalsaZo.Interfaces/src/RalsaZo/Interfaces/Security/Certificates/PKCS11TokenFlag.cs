/*
 * Token state flags, each a single bit of an unsigned 64-bit value, so that several can hold at
 * once.
 */
namespace RalsaZo.Interfaces.Security.Certificates
{
    /// <summary>
    /// Combine flags with bitwise OR and test them with AND. For example, 0x100 | 0x1000 = 0x1100
    /// means TokenInitialized and UserPinInitialized, and (flags &amp; UserPinLocked) != 0 tests
    /// for a locked user PIN.
    /// </summary>
    public enum PKCS11TokenFlag : ulong
    {
        // Token Information bits-masks
        SoPinFinalTry = 0x00000001,
        SoPinCountLow = 0x00000002,
        UserPinToBeChanged = 0x00000004,
        UserPinLocked = 0x00000008,
        UserPinFinalTry = 0x00000010,
        UserPinCountLow = 0x00000020,
        SecondaryAuthentication = 0x00000040,
        SoPinLocked = 0x00000080,
        TokenInitialized = 0x00000100,
        ProtectedAuthenticationPath = 0x00000200,
        ClockOnToken = 0x00000400,
        RestoreKeyNotNeeded = 0x00000800,
        UserPinInitialized = 0x00001000,
        LoginRequired = 0x00002000,
        WriteProtected = 0x00004000,
        Rng = 0x00008000,
        DualCryptoOperations = 0x00010000,
        SoPinToBeChanged = 0x00020000
    }
}
