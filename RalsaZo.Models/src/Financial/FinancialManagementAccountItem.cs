/*
 * Item tied to a management account; the [Key] sits on ManagementAccountID, not on ItemID.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialManagementAccountItem
    {
        [Key]
        public int ManagementAccountID { get; set; }
        public int ItemID { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
    }
}
