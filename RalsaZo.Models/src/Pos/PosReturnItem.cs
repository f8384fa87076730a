/*
 * Holds one returned item of a PosReturn, with its values, amount, unit, optional grid and stock
 * flag.
 */
namespace RalsaZo.Models.Pos
{
    public class PosReturnItem
    {
        public int PosReturnItemID { get; set; }
        public int PosReturnID { get; set; }
        public double UnitValue { get; set; }
        /// <summary>
        /// TotalValue is stored as given; nothing here computes it from UnitValue and Amount.
        /// </summary>
        public double TotalValue { get; set; }
        public double Amount { get; set; }
        public int ReferenceKey { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int? ItemGridID { get; set; }
        public int ItemUnitID { get; set; }
        public bool MovesStock { get; set; }
    }
}
