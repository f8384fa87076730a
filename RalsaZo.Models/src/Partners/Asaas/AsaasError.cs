/*
 * Pairs an error Code with its Description, both strings.
 */
namespace RalsaZo.Models.Partners.Asaas
{
    public class AsaasError
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
