/*
 * Account contact data; HasError and Errors come from AsaasBaseModel.
 */
namespace RalsaZo.Models.Partners.Asaas
{
    public class AsaasAccount : AsaasBaseModel
    {
        public string CPFCNPJ { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
    }
}
