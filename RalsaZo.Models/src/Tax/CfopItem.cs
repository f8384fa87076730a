namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Represents a Cfop Item.
    /// </summary>    
    public class CfopItem
    {
        #region Properties
        /// <summary>CfopItemID.</summary>
        public int CfopItemID { get; set; }
        /// <summary>CfopID.</summary>
        public int CfopID { get; set; }
        /// <summary>CfopCode.</summary>
        public string CfopCode { get; set; }
        /// <summary>CfopName.</summary>
        public string CfopName { get; set; }
        /// <summary>ItemID.</summary>
        public int ItemID { get; set; }
        /// <summary>ItemName.</summary>
        public string ItemName { get; set; }
        /// <summary>ItemBarCode.</summary>
        public string ItemBarCode { get; set; }
        /// <summary>ItemIsActive.</summary>
        public bool ItemIsActive { get; set; }
        #endregion
    }
}
