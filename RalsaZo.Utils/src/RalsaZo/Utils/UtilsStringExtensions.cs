/*
 * Exposes two static helpers as string extension methods, each passing the string straight through
 * and returning the helper's result.
 */
namespace RalsaZo.Utils
{
    public static class UtilsStringExtensions
    {
        public static string OnlyNumbers(this string str)
        {
            return Application.OnlyNumbers(str);
        }

        public static string GetBase64QRcode(this string qrCode)
        {
            return BarcodeHelper.GetBase64QRcode(qrCode);
        }
    }
}
