/*
 * Beblue error shapes: an outer type and message, plus a nested detail holding a timestamp, a
 * numeric status, an error, a message and a path.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueError
    {
        public string type { get; set; }
        public string message { get; set; }
        public BeblueMessageError BeblueMessageError { get; set; }
    }

    public class BeblueMessageError
    {
        public string timestamp { get; set; }
        public int status { get; set; }
        public string error { get; set; }
        public string message { get; set; }
        public string path { get; set; }
    }
}
