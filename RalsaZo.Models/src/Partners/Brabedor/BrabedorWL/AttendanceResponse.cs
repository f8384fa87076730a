/*
 * Response body for an attendance call, holding only a message string.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorWL
{
    public class AttendanceResponse
    {
        public string message { get; set; }
    }
}
