namespace RalsaZo.Models.Financial
{
    /// <summary>
    /// PaymentTypeID of the ERP's payment type for an invoice without payment (NF-e tPag 90; the ID is a guess).
    /// </summary>
    public enum PaymentTypeEnum
    {
        NoPayment = 90,
        // IDs InvoiceBusiness.GenerateNFCeFromXml sets for tPag 01, 02, 03, 04 and 10-13 (Dinheiro, Cheque, Crédito, Débito, Vale...);
        // StoreCredit's ID is a guess.
        Cash = 1,
        Other = 2,
        CreditCard = 3,
        Cheque = 4,
        DebitCard = 5,
        StoreCredit = 6,
    }
}
