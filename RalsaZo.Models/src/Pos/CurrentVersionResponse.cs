/*
 * Returns the current version as a single string value.
 */
namespace RalsaZo.Models.Pos
{
    public class CurrentVersionResponse
    {
        public string CurrentVersion { get; set; }
    }
}
