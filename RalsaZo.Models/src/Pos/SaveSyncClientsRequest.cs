/*
 * Sends clients, client addresses and operations for one install. The aliases make Client and
 * ClientAddress refer to the Sync types rather than the Person ones imported below.
 */
using Client = RalsaZo.Models.Sync.Client;
using ClientAddress = RalsaZo.Models.Sync.ClientAddress;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class SaveSyncClientsRequest
    {
        public int InstallID { get; set; }
        public List<Client> SyncClients { get; set; }
        public List<ClientAddress> SyncClientAddresses { get; set; }
        public List<Operation> SyncOperations { get; set; }
    }
}
