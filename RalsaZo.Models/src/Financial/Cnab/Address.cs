/*
 * Address data in seven string fields; CEP and Numero are strings, so any leading zeros and
 * padding in them are kept.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Address
    {
        public string Lograduro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string CEP { get; set; }
        public string Estado { get; set; }
        
    }
}
