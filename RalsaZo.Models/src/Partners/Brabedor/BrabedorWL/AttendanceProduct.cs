namespace RalsaZo.Models.Partners.Brabedor.BrabedorWL
{
    /// <summary>
    /// Register and Invoice share 7 and 9 with the other catalog enum; the homolog members carry
    /// their own separate numbers.
    /// </summary>
    public enum AttendanceProduct
    {
        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Cadastro
        /// </summary>
        Register = 7,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Invoice
        /// </summary>
        Invoice = 9,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – POS Mobile
        /// </summary>
        RegisterHomolog = 15,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Invoice
        /// </summary>
        InvoiceHomolog = 18
    }
}
