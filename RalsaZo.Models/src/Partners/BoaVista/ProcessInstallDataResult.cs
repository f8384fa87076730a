using Ardalis.SmartEnum;
using System;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Polling result for one installation's file or transaction.
    /// </summary>
    public class ProcessInstallDataResult
    {
        /// <summary>
        /// Id of the file/transaction
        /// </summary>
        public int InstallId { get; set; }

        /// <summary>
        /// Status of the file/transaction
        /// </summary>
        public ProcessInstallDataResultEnum Status { get; set; }

        /// <summary>
        /// Timestamp of the last check
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
