/*
 * Extension methods that turn the ERP's tax models into the Models.Sync shapes. Each builds a new
 * sync object field by field from its source, only reading the source and doing no lookups. A null
 * source throws NullReferenceException on its first member access.
 */
using RalsaZo.Models.Tax;

namespace RalsaZo.Business.Sync
{
    /// <summary>
    /// Converts the ERP's tax rows to the forms sent to the PDV in SyncData.
    /// </summary>
    public static class SyncMapper
    {
        /// <summary>
        /// ShowNFCe and ShowCFe become the integers NfceShow and CfeShow, so true gives 1 and false
        /// gives 0. The CFOP flags and IDs are copied as they are.
        /// </summary>
        public static Models.Sync.TransactionNatureTaxCfop ToTransactionNatureTaxCfop(this TransactionNatureCfop transactionNatureCfop)
        {
            return new Models.Sync.TransactionNatureTaxCfop
            {
                TransactionNatureTaxCfopID = transactionNatureCfop.TransactionNatureTaxCfopID,
                TaxCfopID = transactionNatureCfop.TaxCfopID,
                TaxCfopCode = transactionNatureCfop.TaxCfopCode,
                TransactionNatureID = transactionNatureCfop.TransactionNatureID,
                Name = transactionNatureCfop.Name,
                NfceShow = transactionNatureCfop.ShowNFCe ? 1 : 0,
                CfeShow = transactionNatureCfop.ShowCFe ? 1 : 0,
                IsDevolutionCFOP = transactionNatureCfop.IsDevolutionCFOP,
                IsCfopST = transactionNatureCfop.IsCfopST,
                IsCfopSale = transactionNatureCfop.IsCfopSale
            };
        }

        /// <summary>
        /// Only the ID, name and operation type are carried over, so any other field of the ERP
        /// nature is not sent.
        /// </summary>
        public static Models.Sync.TransactionNature ToTransactionNature(this TransactionNature transactionNature)
        {
            return new Models.Sync.TransactionNature
            {
                TransactionNatureID = transactionNature.TransactionNatureID,
                Name = transactionNature.Name,
                OperationTypeID = transactionNature.OperationTypeID
            };
        }

        // A CFOP item without its CFOP loaded has no code to send: null, dropped by the caller.
        public static Models.Sync.TransactionNatureTaxCfopItem ToTransactionNatureTaxCfopItem(this TransactionNatureCfopItem transactionNatureCfopItem)
        {
            if (transactionNatureCfopItem.Cfop == null) return null;

            // TaxCfopCode is copied from the item itself, not read from the Cfop object. The Cfop
            // check above only decides whether the item is mapped at all.
            return new Models.Sync.TransactionNatureTaxCfopItem
            {
                TransactionNatureTaxCfopItemID = transactionNatureCfopItem.TransactionNatureTaxCfopItemID,
                TransactionNatureID = transactionNatureCfopItem.TransactionNatureID,
                TaxCfopID = transactionNatureCfopItem.TaxCfopID,
                TaxCfopCode = transactionNatureCfopItem.TaxCfopCode,
                ItemID = transactionNatureCfopItem.ItemID,
                IsCfopSale = transactionNatureCfopItem.IsCfopSale
            };
        }
    }
}
