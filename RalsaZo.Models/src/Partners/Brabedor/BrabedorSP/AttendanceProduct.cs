namespace RalsaZo.Models.Partners.Brabedor.BrabedorSP
{
    /// <summary>
    /// This set uses four digit codes from 4117 to 4131, unlike the other catalog enums, so its
    /// numbers cannot be exchanged with theirs.
    /// </summary>
    public enum AttendanceProduct
    {
        /// <summary>
        /// RalsaZo Business Intelligence – Cadastro
        /// </summary>
        Register = 4117,

        /// <summary>
        /// RalsaZo Business Intelligence – Invoice
        /// </summary>
        Invoice = 4128,

        /// <summary>
        /// RalsaZo Business Intelligence – POS Mobile
        /// </summary>
        POS = 4129,

        /// <summary>
        /// RalsaZo Business Intelligence – Apppppp Store
        /// </summary>
        Marketplace = 4130,

        /// <summary>
        /// RalsaZo Business Intelligence – E-commerce
        /// </summary>
        Ecommerce = 4131,
        AssinaturaNfeUsoExclusivoBrabedor = 4132,
    }
}
