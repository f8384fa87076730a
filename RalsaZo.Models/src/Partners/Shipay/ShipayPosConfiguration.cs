namespace RalsaZo.Models.Partners.Shipay
{
    using System.Collections.Generic;

    public class ShipayPosConfiguration
    {
        /// <summary>
        /// Null for a configuration not yet stored.
        /// </summary>
        public int? ShipayPosConfigurationID { get; set; }
        /// <summary>
        /// ClientId temporário recebido no momento do cadastro do cliente
        /// </summary>
        public string ClientID { get; set; }

        public bool Active { get; set; }

        public int PosID { get; set; }

        public string PosName { get; set; }

        /// <summary>
        /// Kept per point of sale so its access can be renewed without the client keys.
        /// </summary>
        public string RefreshToken { get; set; }

        public List<ShipayWallet> Wallets { get; set; }
    }
}
