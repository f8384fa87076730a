/*
 * Records a user's answer and acceptance. DateAccept is non-nullable, so when unset it holds
 * DateTime.MinValue.
 */
namespace RalsaZo.Models.Partners.CocaCola
{
    public class CocaColaAccount
    {
        public bool Answered { get; set; }
        public bool Accept { get; set; }
        public System.DateTime DateAccept { get; set; }
        public int UserID { get; set; }
    }
}
