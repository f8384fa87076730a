/*
 * Wraps one Credential string, which is null until a caller sets it.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorTokenInfo
    {
        public string Credential { get; set; }
    }
}
