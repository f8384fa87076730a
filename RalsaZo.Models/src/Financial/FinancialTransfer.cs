/*
 * Transfer data keyed by TransferID, holding a double Value between OriginAccountID and
 * TargetAccountID, with a date, a document, an observation, a payment type and a manual flag.
 */
using System.ComponentModel.DataAnnotations;
namespace RalsaZo.Models.Financial
{
    public class FinancialTransfer
    {
        [Key]
        public int TransferID { get; set; }
        public System.DateTime Date { get; set; }
        public double Value { get; set; }
        public string Document { get; set; }
        public string Observation { get; set; }
        public int OriginAccountID { get; set; }
        public int TargetAccountID { get; set; }
        public int PaymentTypeID { get; set; }
        public bool IsManual { get; set; }
    }
}
