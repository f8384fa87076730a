namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Tax situation code belonging to one tribute.
    /// </summary>
    public class TaxCst
    {
        #region Properties
        public int TaxCstID { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public int TaxTributeID { get; set; }

        public bool IsNotPayer { get; set; }
        #endregion
    }
}
