/*
 * Data model keyed by DreAccountID, with a name and an IsCredit flag.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialDreAccount
    {
        [Key]
        public int DreAccountID { get; set; }
        public string Name { get; set; }
        public bool IsCredit { get; set; }
    }
}
