/*
 * Delivery address of a sale order. Every field is a string except the integer id, so zip code,
 * number and state keep their text as received.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderEnderecoEntrega
    {
        public string cep { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string tipo { get; set; }
        public string endereco { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
        public string pais { get; set; }
        public int id { get; set; }
        public string nome { get; set; }
    }
}
