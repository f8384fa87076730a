/*
 * Message request with buttons; the constructor creates an empty buttonActions list, so callers
 * can Add without a null check.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.TecnoSpeed.PlugMessage
{
    public class SendButtonActionsRequest
    {
        public String phone { get; set; }
        public String message { get; set; }
        public List<ButtonAction> buttonActions { get; set; }

        public SendButtonActionsRequest()
        {
            buttonActions = new List<ButtonAction>();
        }
    }
}
