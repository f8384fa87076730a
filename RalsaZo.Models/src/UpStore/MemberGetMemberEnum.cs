/*
 * Three referral actions numbered implicitly 0 to 2, so InviteFriend is the default.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.UpStore
{
    public enum MemberGetMemberEnum
    {
        InviteFriend,
        EncourageParticipant,
        Voucher
    }
}
