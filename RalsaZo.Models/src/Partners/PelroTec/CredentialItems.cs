/*
 * Describes one credential item, with a nullable OrderID and a Quantity kept as text.
 */
namespace RalsaZo.Models.Partners.PelroTec
{
    public class CredentialItems
    {
        public string CredentialID { get; set; }
        public int? OrderID { get; set; }
        public string ItemName { get; set; }
        public string Quantity { get; set; }
    }
}
