/*
 * The name and email of one invitee, as plain strings.
 */
namespace RalsaZo.Models.Partners.FreeTrial
{
    public class InviteFriend
    {
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
