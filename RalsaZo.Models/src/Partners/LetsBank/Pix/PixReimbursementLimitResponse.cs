/*
 * Reports reimbursement limits as text amounts, together with a list of items that each carry a
 * source id and a value.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixReimbursementLimitResponse : LetsBankApiBaseResponse
    {
        public string maxValueAvailableReimbursement { get; set; }
        public string paymentAmount { get; set; }
        public List<Reimbursementitemlist> reimbursementItemList { get; set; }
    }
}
