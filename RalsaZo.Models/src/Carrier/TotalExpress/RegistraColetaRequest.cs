/*
 * Wraps a list of Encomenda entries, which the constructor starts empty so entries can be added
 * straight away.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Carrier.TotalExpress
{
    [IgnoreAngularGenerator]
    public class RegistraColetaRequest
    {
        public RegistraColetaRequest()
        {
            Encomendas = new List<Encomenda>();
        }
        public List<Encomenda> Encomendas { get; set; }
    }
}
