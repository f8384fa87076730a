/*
 * Response body with a single boolean situacao field.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorWL
{
    public class IsClientResponse
    {
        public bool situacao { get; set; }
    }
}
