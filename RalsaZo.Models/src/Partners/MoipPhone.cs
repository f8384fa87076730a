/*
 * The constructor presets CountryCode to "55"; AreaCode and Number stay null until set.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipPhone
    {
        public string CountryCode { get; set; }
        public string AreaCode { get; set; }
        public string Number { get; set; }

        public MoipPhone()
        {
            CountryCode = "55";
        }
    }
}
