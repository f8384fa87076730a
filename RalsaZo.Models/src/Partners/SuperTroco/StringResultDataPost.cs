/*
 * Result wrapper with a string payload and a success flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class StringResultDataPost
    {
        public string data { get; set; }

        public bool succsess { get; set; }
    }
}
