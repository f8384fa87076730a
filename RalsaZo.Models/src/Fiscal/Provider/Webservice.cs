/*
 * Holds a provider's production and homologation environments as two lists.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal.Provider
{
    public class Webservice
    {
        public List<Environment> production { get; set; }
       
        public List<Environment> homologation { get; set; }
    }
}
