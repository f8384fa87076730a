using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno do extrato consolidado de uma conta da fitbank.
    /// </summary>
    public class AccountEntryList
    {
        /// <summary>
        /// Lista de lançamentos da conta
        /// </summary>
        public List<Entry> Entries { get; set; }
        
        /// <summary>
        /// Saldo em conta
        /// </summary>
        public decimal Balance { get; set; }

    }
}
