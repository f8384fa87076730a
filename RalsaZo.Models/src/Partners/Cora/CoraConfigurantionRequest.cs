/*
 * Carries one IsActive flag, which is false after the empty constructor runs.
 */
namespace RalsaZo.Models.Partners.Cora
{
    public class CoraConfigurantionRequest
    {
        public CoraConfigurantionRequest()
        {
        }
        public bool IsActive { get; set; }

    }
}
