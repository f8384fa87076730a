/*
 * Holds one Cest entry: its integer ID, its code string and its name.
 */
namespace RalsaZo.Models.Tax
{
    public class Cest
    {
        #region Properties
        public int CestID { get; set; }
        public string CestCode { get; set; }
        public string Name { get; set; }
        #endregion
    }
}
