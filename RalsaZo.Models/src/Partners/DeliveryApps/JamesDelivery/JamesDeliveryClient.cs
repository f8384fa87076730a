/*
 * Holds nome, cIdent and telefone strings plus an endereco of type JamesDeliveryAddress, which is
 * null until assigned.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryClient
    {
        public string nome { get; set; }
        public string cIdent { get; set; }
        public string telefone { get; set; }
        public JamesDeliveryAddress endereco { get; set; }
    }
}
