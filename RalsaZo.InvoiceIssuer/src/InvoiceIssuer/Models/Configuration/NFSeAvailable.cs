using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe usada pelo PDV no Client
    /// </summary>
    public class NFSeAvailable
    {
        /// <summary>
        /// Provider name, with the IBGE city codes that use it.
        /// </summary>
        public string name { get; set; }
        public List<int> citiesCode { get; set; }
    }
}
