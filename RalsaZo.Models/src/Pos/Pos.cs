/*
 * Describes one point of sale: its name, key, printer and desktop flags, stock location, type,
 * sync and closing dates, offline invoice numbering and CfeConfiguration. It exposes itself
 * through the IPdvInvoice interface.
 */
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Pos.Enums;
using System;

namespace RalsaZo.Models.Pos
{
    public class Pos : IPdvInvoice
    {
        #region *** Properties ***

        public int PosID { get; set; }

        public string Name { get; set; }

        public string KeyControl { get; set; }

        public bool UsePrinter { get; set; }

        public bool UseViewReport { get; set; }

        public bool UseLocalDesktop { get; set; }

        public bool InUse { get; set; }

        public bool Active { get; set; }

        public int StockLocationID { get; set; }

        public PosTypeEnum PosTypeID { get; set; }

        public DateTime? LastSyncDate { get; set; }

        /// <summary>
        /// PdvID and PdvName are read-only aliases computed from PosID and Name on each read.
        /// Changing PosID or Name changes them, and they cannot be set directly.
        /// </summary>
        public int PdvID => PosID;

        public string PdvName => Name;

        public string Status { get; set; }

        public bool UseNFCe { get; set; }

        public bool UseLocalServerDesktop { get; set; }

        public string Authorization { get; set; }

        public bool UseKitchenPrinter { get; set; }

        public int InstallID { get; set; }

        /// <summary>
        /// This count is nullable, so null stands apart from a count of 0.
        /// </summary>
        public int? CountActiveBarTabs { get; set; }

        public bool UseConsumption { get; set; }

        public DateTime? LastCloseOperationDate { get; set; }

        public long NfceOfflineNumber { get; set; }

        public int NfceOfflineSerie { get; set; }

        public CfeConfiguration CfeConfiguration { get; set; }

        #endregion
    }
}
