/*
 * Flattened event shape with no key; ManagementAccount is a string rather than an id, next to a
 * date, a beneficiary and double amounts.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEventXls
    {
        public string ManagementAccount { get; set; }
        public string Description { get; set; }
        public System.DateTime Date { get; set; }
        public string OriginDescription { get; set; }
        public string Beneficiary { get; set; }
        public double Value { get; set; }
        public double Balance { get; set; }

    }
}
