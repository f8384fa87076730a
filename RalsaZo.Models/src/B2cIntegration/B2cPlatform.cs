/*
 * Describes one store platform by id and name, with its app key, app secret, account name and
 * environment string.
 */
using System;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cPlatform
    {
        public int B2cPlatformID { get; set; }

        public string Name { get; set; }

        public string AppKey { get; set; }

        public string AppSecret { get; set; }

        public string AccountName { get; set; }

        public string Environment { get; set; }
    }
}
