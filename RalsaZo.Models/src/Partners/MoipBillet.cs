/*
 * Holds a billet's id, url, status, line code and a Json string, all unchecked.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipBillet
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
        public string Linecode { get; set; }
        public string Json { get; set; }
    }
}
