/*
 * Names an NFS-e provider and the list of codes it covers.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal.Provider
{
    public class NfseProvider
    {
        public string Name { get; set; }
        public List<int> Codes { get; set; }
    }
}
