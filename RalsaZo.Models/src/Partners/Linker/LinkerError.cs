/*
 * Linker error reply naming missing fields in one string.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerError
    {
        public string missingFields { get; set; }
    }
}
