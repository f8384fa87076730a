/*
 * Short-password check result. It holds either an invalid-attendant flag or the attendant's id,
 * optional number and name.
 */
namespace CyraRel.Models
{
    public class CheckAttendantShortPasswordResponse : BaseResponse
    {
        public bool ErrorAttendantUserInvalid { get; set; }

        public long AttendantUserID { get; set; }

        public int? AttendantUserNumber { get; set; }

        public string AttendantUserName { get; set; }
    }
}
