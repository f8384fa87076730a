/*
 * Login name and password sent along with the installation fields.
 */
namespace CyraRel.Models
{
    public class LogInRequest : BaseRequest
    {
        public string Login { get; set; }

        public string Password { get; set; }
    }
}
