namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    /// <summary>
    /// Values are explicit and out of order, with Banking at 17 between 27 and 28; stored or sent
    /// numbers depend on them, so keep each number when adding or reordering.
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
        POS = 24,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Apppppp Store
        /// </summary>
        Marketplace = 25,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – E-commerce
        /// </summary>
        Ecommerce = 26,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Financial Mobile
        /// </summary>
        Financial = 27,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Bancos
        /// </summary>
        Banking = 17,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Delivery Mobile
        /// </summary>
        Delivery = 28,

        /// <summary>
        /// Marketing RalsaZo Business Intelligence – Estoque Mobile
        /// </summary>
        Stock = 29
    }
}
