/*
 * Request pairing a bar tab number with an attendant user number so the two can be validated
 * together.
 */
namespace CyraRel.Models
{
    public class CheckBarTabNumberAndAttendantUserNumberRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }

        public int AttendantUserNumber { get; set; }
    }
}
