/*
 * Result of checking a bar tab and an attendant together. Two error flags come first. Then come
 * the attendant's id, number and name, followed by the bar tab's id and number, its consumption id
 * and operation id, its bill dates, its block flag and its client alias.
 */
using System;

namespace CyraRel.Models
{
    public class CheckBarTabNumberAndAttendantUserNumberResponse : BaseResponse
    {
        public bool ErrorAttendantUserInvalid { get; set; }

        public bool ErrorBarTabInvalid { get; set; }

        public long AttendantUserID { get; set; }

        /// <summary>
        /// Nullable, so a missing attendant number can be told apart from zero.
        /// </summary>
        public int? AttendantUserNumber { get; set; }

        public string AttendantUserName { get; set; }

        public long BarTabID { get; set; }

        public int BarTabNumber { get; set; }

        public long ConsumptionID { get; set; }

        public string ConsumptionOperationID { get; set; }

        /// <summary>
        /// Both bill dates are nullable, and null means that date is not set.
        /// </summary>
        public DateTime? BillRequestDate { get; set; }

        public DateTime? BillPrintDate { get; set; }

        public bool Block { get; set; }

        public string ClientAlias { get; set; }
    }
}
