/*
 * Login result: flags for bad input or a wrong user or password, otherwise the user and the
 * installation summary.
 */
namespace CyraRel.Models
{
    public class LogInResponse : BaseResponse
    {
        public bool InvalidInput { get; set; }

        public bool InvalidUserOrPassword { get; set; }

        public RalsaZo.Models.Sync.User User { get; set; }

        public RalsaZo.Models.Configuration.InstallSummaryInfo InstallSummaryInfo { get; set; }
    }
}
