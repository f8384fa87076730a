/*
 * Describes one message button; the constructor presets id to "1" and type to "URL", leaving url
 * and label null.
 */
using System;

namespace RalsaZo.Models.Partners.TecnoSpeed.PlugMessage
{
    public class ButtonAction
    {
        public String id { get; set; }
        public String type { get; set; }
        public String url { get; set; }
        public String label { get; set; }

        public ButtonAction()
        {
            id = "1";
            type = "URL";
        }
    }
}
