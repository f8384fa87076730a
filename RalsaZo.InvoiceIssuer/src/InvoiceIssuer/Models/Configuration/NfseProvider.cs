using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que representa o nome do provedor de NFS-e e os códigos IBGE dos Municípios que o utilizam
    /// </summary>
    public class NfseProvider
    {
        /// <summary>
        /// Provider name, with the IBGE codes of the cities served by it.
        /// </summary>
        public string Name { get; set; }
        public List<int> Codes { get; set; }
    }
}
