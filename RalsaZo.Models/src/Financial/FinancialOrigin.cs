/*
 * Origin data keyed by OriginID, pointing to a ManagementAccountID and carrying a name and a
 * credit flag.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialOrigin
    {
        [Key]
        public int OriginID { get; set; }
        public int ManagementAccountID { get; set; }
        public string Name { get; set; }
        public bool IsCredit { get; set; }
    }
}
