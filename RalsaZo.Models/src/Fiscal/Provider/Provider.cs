/*
 * Describes an invoice provider: name, model, location, production and homologation webservices,
 * version, active flag, DANFE value, token need, NFS-e providers and default config.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal.Provider
{
    public class Provider
    {
        public string name { get; set; }

        public string model { get; set; }
        
        public Location location { get; set; }
        
        public Webservice webservice { get; set; }
        
        /// <summary>
        /// Version is a double, so comparisons use floating-point values.
        /// </summary>
        public double version { get; set; }
        
        public bool active { get; set; }
        
        public string danfe { get; set; }
        
        public bool requireUserToken { get; set; }
        
        public List<NfseProvider> nfseProviders { get; set; }

        /// <summary>
        /// Environment here resolves to the class in this namespace, not System.Environment.
        /// </summary>
        public Environment config { get; set; }
    }
}
