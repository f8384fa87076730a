/*
 * Bundles a remittance's header, its registration records and the closing trailer.
 */
using Ardalis.SmartEnum;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class RemittanceData
    {
        public Header Header { get; set; }
        public List<Cadastro> Cadastros { get; set; }
        public Trailer Trailer { get; set; }
    }
}
