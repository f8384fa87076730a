/*
 * Response body with a single boolean status field.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorSP
{
    public class IsClientResponse
    {
        public bool status { get; set; }
    }
}
