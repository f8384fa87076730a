/*
 * Result wrapper holding only a success flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class StringResultData
    {
        public bool succsess { get; set; }
    }
}
