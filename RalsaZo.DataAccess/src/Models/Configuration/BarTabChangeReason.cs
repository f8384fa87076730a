/*
 * A named reason for a bar tab change, with a type ID and flags for active, predefined and
 * open-text reasons.
 */
namespace RalsaZo.Models.Configuration
{
    public class BarTabChangeReason
    {
        public int BarTabChangeReasonID { get; set; }
        public string BarTabChangeReasonName { get; set; }
        public int BarTabChangeReasonTypeID { get; set; }
        public bool IsActive { get; set; }
        public bool IsOpenText { get; set; }
        public bool IsPredefined { get; set; }
    }
}
