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
        Monitor = 9
    }
}
