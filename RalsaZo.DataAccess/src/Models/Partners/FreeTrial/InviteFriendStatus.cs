/*
 * Groups two decimal amounts with a list of InviteFriend entries. The list is null until assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FreeTrial
{
    public class InviteFriendStatus
    {
        public decimal CertificateAmount { get; set; }
        public List<InviteFriend> InviteFriendList { get; set; }
        public decimal RecurrentAmount { get; set; }
    }
}
