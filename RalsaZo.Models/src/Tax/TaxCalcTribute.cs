/*
 * Pairs a tax tribute's integer identifier with its display name.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxCalcTribute
    {
        #region Properties
        public int TaxTributeID { get; set; }
        public string Name { get; set; }
        #endregion
    }
}
