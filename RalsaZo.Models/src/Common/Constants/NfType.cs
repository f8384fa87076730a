/*
 * Invoice type labels; being const, they are compiled into each caller.
 */
namespace RalsaZo.Models.Common.Constants
{
    public static class NfType
    {
        public const string NFe = "NF-e";
        public const string NFCe = "NFC-e";
        public const string NFSe = "NFS-e";
    }
}
