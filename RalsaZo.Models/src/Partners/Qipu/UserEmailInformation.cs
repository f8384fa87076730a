/*
 * Holds a user's question and phone with two nullable IDs, so either ID can be absent.
 */
namespace RalsaZo.Models.Partners.Qipu
{
    public class UserEmailInformation
    {
        public int? UserQuestionAccountantID { get; set; }
        public int? OrderID { get; set; }
        public string UserQuestion { get; set; }
        public string UserPhone { get; set; }
    }
}
