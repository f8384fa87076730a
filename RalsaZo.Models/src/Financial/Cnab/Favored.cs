/*
 * Favored-party data; segment A lines fill bank, account and name, while segment B lines fill only
 * CPFCNPJ and leave the rest at defaults.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Favored
    {
        public int Camara { get; set; }
        public int Banco { get; set; }
        public CheckingAccount ContaCorrente { get; set; }
        public string Nome { get; set; }
        public long CPFCNPJ { get; set; }
        public string DV { get; set; }
        public string TipoInscricao { get; set; }
    }
}
