/*
 * Holds an error's status and title, both kept as strings.
 */
namespace RalsaZo.Models.Partners.MMC
{
    public class GenericErrorResponse
    {
        public string status { get; set; }
        public string title { get; set; }
    }
}
