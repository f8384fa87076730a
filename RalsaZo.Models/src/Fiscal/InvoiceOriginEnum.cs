namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceOriginEnum
    {
        /// <summary>
        /// Value 4 is skipped.
        /// </summary>
        SaleOrder = 1,
        Coupon = 2,
        Invoice = 3,
        Purchase = 5,
        WorkOrder = 6,
        Accreditation = 7,
        Autenticacao = 8,
        AutonomusServices = 9,
        ByOrder = 10,
        Fiscal = 11,
        Fulfillment = 12,
        MANIFESTO = 13,
        Montenotte = 14,
        OrderReceive = 15,
        OtherInvoice = 16,
        ReferenceXml = 17,
        Sales = 18,
        XML = 19,
        XMLImport = 20,
        /// <summary>
        /// Imported CT-e (InvoiceBusiness.RecoveryBrabedorCTe); the value is a guess.
        /// </summary>
        CTE = 21,
        /// <summary>
        /// SAT coupon (CyraRel's SendSat); the value is a guess.
        /// </summary>
        SAT = 23,
        Pos = 22,
    }
}
