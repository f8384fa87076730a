using Ardalis.SmartEnum;
using System;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Remittance file already produced. FileName is limited to 30 characters in storage.
    /// </summary>
    public class RemittanceFile
    {
        public int FileID { get; set; }

        public DateTime FileDate { get; set; }

        /// <summary>
        /// Field FileName is a VARCHAR(30)
        /// </summary>        
        public string FileName { get; set; }
    }
}
