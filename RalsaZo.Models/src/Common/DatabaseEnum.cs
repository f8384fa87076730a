namespace RalsaZo.Models.Common
{
    /// <summary>
    /// 		
    /// 	DatabaseEnum
    /// 		Erp = 1
    /// 		Main = 2
    /// 		Cep = 3
    /// 		Product = 4
    /// 		Queue = 5
    /// 		Marketplace = 6
    /// 		
    /// 		Extranet = 7
    /// 	Franchising = 8	
    ///		Monitor = 9
    /// </summary>
    public enum DatabaseEnum
    {
        /// <summary>
        /// Values start at 1; default(DatabaseEnum) is 0, which names no database.
        /// </summary>
        Erp = 1,
        Main = 2,
        Cep = 3,
        Product = 4,
        Queue = 5,
        Marketplace = 6,

        Extranet = 7,
        Franchising = 8,
        Monitor = 9,

        // Other spellings the callers use for the databases above.
        ERP = Erp,
        Default = Erp,
        CEP = Cep,
        MarketPlace = Marketplace,
        FRANCHISING = Franchising,
        RalsaZoMain = Main,
        RalsaZo_Main = Main,

        // Databases that only single callers name.
        RalsaZo = 10,
        Base = 11,
        FrontOffice = 12,
        JSON = 13,
        Sale = 14,
        Write = 15,
        Unilever = 16,
        FENNOVIOMarketMaster = 17,
        FranchisingExtranet_RO = 18
    }
}
