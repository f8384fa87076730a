namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// GetScore of the ITaxCalcInvoice rules, scored as RalsaZo.InvoiceIssuer's TaxMatrix scores its own.
    /// </summary>
    internal static class TaxCalcScore
    {
        /// <summary>
        /// Specificity of the rule: each filled field adds its own power of two, so the item
        /// outranks NCM, which outranks item type, CFOP and state.
        /// </summary>
        internal static int Of(ITaxCalcInvoice rule)
        {
            int score = 0;

            if (rule.StateID > 0)
                score++;
            if (rule.TaxCfopID > 0)
                score += 2;
            if (rule.ItemTypeID > 0)
                score += 4;
            if (rule.TaxNcmCodeID > 0)
                score += 8;
            if (rule.ItemID > 0)
                score += 16;

            return score;
        }
    }
}
