/*
 * Opt-in status result: a success flag plus a data object holding the acceptance flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{ 
    public class optInData
    {
        public bool optInAccept { get; set; }
    }

    public class GetOptIn
    {
        public optInData data { get; set; }

        public bool success { get; set; }
    }
}
