namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Each Description holds the application name string, which can differ from the member name.
    /// </summary>
    public enum ApplicationEnum
    {
        [System.ComponentModel.Description("RalsaZo.Erp")]
        ERP = 1,

        [System.ComponentModel.Description("RalsaZo.Desktop")]
        CyraRel = 2,

        [System.ComponentModel.Description("RalsaZo.Monitor")]
        Monitor = 3,

        /// <summary>
        /// The member is named Commerce while its name string is RalsaZo.Shopping.
        /// </summary>
        [System.ComponentModel.Description("RalsaZo.Shopping")]
        Commerce = 4,

        [System.ComponentModel.Description("RalsaZo.PafEcf")]
        RalsaZoPafEcf = 5,

        [System.ComponentModel.Description("RalsaZo.Mobile.Bartab")]
        RalsaZoBarTab = 6,

        /// <summary>
        /// The member is named Mobile while its name string is RalsaZo.Mobile.ErpLight.
        /// </summary>
        [System.ComponentModel.Description("RalsaZo.Mobile.ErpLight")]
        Mobile = 7,

        [System.ComponentModel.Description("RalsaZo.Mobile.Dashboard")]
        MobileDashboard = 8,

        [System.ComponentModel.Description("RalsaZo.Mobile.VendasNFCe")]
        MobileVendasNFCe = 9,

        [System.ComponentModel.Description("RalsaZo.Marketplace")]
        Marketplace = 10,

        [System.ComponentModel.Description("RalsaZo.Site")]
        RalsaZoSite = 11,

        [System.ComponentModel.Description("RalsaZo.Register")]
        Register = 12,

        [System.ComponentModel.Description("RalsaZo.Extranet")]
        Extranet = 13,

        [System.ComponentModel.Description("RalsaZo.AddressInfo")]
        AddressInfo = 14,

        [System.ComponentModel.Description("RalsaZo.Authorization")]
        Authorization = 15,

        /// <summary>
        /// The member is named EBI while its name string is RalsaZo.Miner.
        /// </summary>
        [System.ComponentModel.Description("RalsaZo.Miner")]
        EBI = 16,
        Administrador = 17,
        Backstage = 18,
        LojaVirtual = 19,
        Pos = 20,
        RalsaZo = 21,
        UniAdmin = 22,
        Webobjects = 23,
        Widget = 24,
    }
}
