/*
 * Billet settings: the use flag, financial account ID, agreement number, transferor, wallet and
 * instructions text.
 */
namespace RalsaZo.Models.Configuration
{
    public class BilletConfiguration
    {
        public int AgreementNumber { get; set; }
        public int FinancialAccountID { get; set; }
        public string Instructions { get; set; }
        public int Transferor { get; set; }
        public bool UseBillet { get; set; }
        public string Wallet { get; set; }
    }
}
