/*
 * Wraps a list of install-and-domain response entries under Items.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Security
{
    public class ResendPasswordWithEmailList
    {
        public List<ResendPasswordWithEmailResponse> Items { get; set; }
    }
}
