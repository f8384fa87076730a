/*
 * Pairs an integer error count with a file string.
 */
namespace RalsaZo.Models.General
{
    public class ImportTableResult
    {
        public int Errors { get; set; }
        public string File { get; set; }
    }
}
