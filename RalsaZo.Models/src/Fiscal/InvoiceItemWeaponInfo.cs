/*
 * Mutable record with no logic linking two serial-number strings to InvoiceID and InvoiceItemID,
 * plus a TempID int.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceItemWeaponInfo
    {
        public int InvoiceItemWeaponInfoID { get; set; }
        public int InvoiceID { get; set; }
        public int InvoiceItemID { get; set; }
        public string WeaponSerialNumber { get; set; }
        public string MuzzleSerialNumber { get; set; }
        public int TempID { get; set; }
    }
}
