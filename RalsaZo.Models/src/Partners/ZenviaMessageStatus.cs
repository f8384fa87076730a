/*
 * Holds one message's status code and detail code as enums, each with a description text.
 */
namespace RalsaZo.Models.Partners
{
    public class ZenviaMessageStatus
    {
        public int MessageID { get; set; }

        public ZenviaStatusCodeEnum StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public ZenviaDetailCodeEnum DetailCode { get; set; }

        public string DetailDescription { get; set; }
    }
}
