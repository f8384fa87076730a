using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe que representa o objeto que contém as configurações dos webservices
    /// </summary>
    public class Webservice
    {
        /// <summary>
        /// Ambiente de produção
        /// </summary>
        public List<Environment> production { get; set; }

        /// <summary>
        /// Ambiente de homologação
        /// </summary>
        public List<Environment> homologation { get; set; }
    }
}
