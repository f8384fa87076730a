/*
 * Holds a postal address as seven strings, from cep and logradouro through cidade and estado.
 */
namespace RalsaZo.Models.Partners.Tokeen
{
    public class TokeenEndereco
    {
        /// <summary>
        /// cep is a string, so leading zeros are kept.
        /// </summary>
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string estado { get; set; }
    }
}
