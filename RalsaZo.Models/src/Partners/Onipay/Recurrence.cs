using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Data for recurring transactions
    /// </summary>
    public class Recurrence
    {
        /// <summary>
        /// Transaction start date
        /// </summary>
        public string startDate { get; set; }

        /// <summary>
        /// <para>1: Daily</para>
        /// <para>7: Weekly</para>
        /// <para>15: Fortnightly</para>
        /// <para>30: Monthly</para>
        /// <para>365: Annual</para>
        /// </summary>
        public int interval { get; set; }

        /// <summary>
        /// Number of repetitions
        /// </summary>
        public int numberRecurrenceEntries { get; set; }

        /// <summary>
        /// <para>0: Manual renewal</para>
        /// <para>1: Automatic renewal</para>
        /// </summary>
        public int autoRenew { get; set; }

        /// <summary>
        /// <para>0: Inactive</para>
        /// <para>1: Actived</para>
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// products
        /// </summary>
        public List<Iten> itens { get; set; }
    }
}
