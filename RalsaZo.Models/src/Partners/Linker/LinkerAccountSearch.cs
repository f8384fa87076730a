/*
 * Holds the page as a string, so it is not parsed here.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerAccountSearch
    {
        public string page { get; set; }
    }
}
