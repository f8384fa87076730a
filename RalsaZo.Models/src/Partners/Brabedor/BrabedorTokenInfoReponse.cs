/*
 * Wraps a BrabedorTokenInfo item with a message string.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorTokenInfoReponse
    {
        public BrabedorTokenInfo Item { get; set; }
        public string Message { get; set; }
    }
}
