/*
 * Provides marketplace client read and update entry points, built around the current install's
 * attributes and a logger.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.RalsaZoMarketplace;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    public class RalsaZoMarketplaceDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RalsaZoMarketplaceDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Get returns null for every clientID, so callers must handle a null client.
        /// </summary>
        public Client Get(int clientID)
        {
            return null;
        }

        public void Update(Client client)
        {
        }

        private void UpdateClientAddress(ClientAddress clientAddress)
        {
        }
    }
}
