/*
 * Plain unit record: an ID, a name, a code and an IsPreDefined flag, with no behaviour.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class ItemUnit
    {
        public int ItemUnitID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsPreDefined { get; set; }
    }
}
