/*
 * One reimbursement item: a source id and a value, both optional text.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Reimbursementitemlist
    {
        public string? sourceId { get; set; }
        public string? value { get; set; }
    }
}
