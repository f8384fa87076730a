/*
 * Describes a bank record with its identifiers, display data, open-finance links and an optional
 * partner value; it holds no logic of its own.
 */
using RalsaZo.Models.Partners;

namespace RalsaZo.Models.Financial
{
    public class Bank
    {
        #region Properties

        public int BankID { get; set; }
        
        public string Name { get; set; }

        public string BankNumber { get; set; }

        public string Slug { get; set; }

        public string OpenFinanceLink { get; set; }

        public string OpenFinancePersonLink { get; set; }

        /// <summary>
        /// Nullable, so a bank can carry no partner at all, which is distinct from any PartnersEnum
        /// member.
        /// </summary>
        public PartnersEnum? Partner { get; set; }

        #endregion
    }
}
