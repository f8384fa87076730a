/*
 * Holds one weapon's serial and muzzle serial numbers for an invoice line, linked by InvoiceID and
 * InvoiceItemID.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemWeaponInfo
    {
        public int InvoiceItemWeaponInfoID { get; set; }    
        public int InvoiceID { get; set; }    
        public int InvoiceItemID { get; set; }    
        public string WeaponSerialNumber { get; set; }    
        public string MuzzleSerialNumber { get; set; }    
    }
}
