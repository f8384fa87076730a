namespace RalsaZo.Models.Location
{
    /// <summary>
    /// The ViaCEP answer for a postal code (viacep.com.br/ws/{cep}/json/).
    /// </summary>
    public class ViaCepZipcodeAddressInfo
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string localidade { get; set; }
        public string uf { get; set; }
        public int? ibge { get; set; }
        public bool erro { get; set; }
    }

    /// <summary>
    /// The ApiCEP answer for a postal code (ws.apicep.com/cep/{cep}.json).
    /// </summary>
    public class ApiCepZipcodeAddressInfo
    {
        public string code { get; set; }
        public string address { get; set; }
        public string district { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public bool ok { get; set; }
    }
}
