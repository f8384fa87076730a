/*
 * Plain text message request: a phone number and the message body.
 */
using System;

namespace RalsaZo.Models.Partners.TecnoSpeed.PlugMessage
{
    public class SendTextRequest
    {
        public String phone { get; set; }
        public String message { get; set; }
    }
}
