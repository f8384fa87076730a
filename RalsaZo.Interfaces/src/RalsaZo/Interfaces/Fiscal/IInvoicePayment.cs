using RalsaZo.Enums.Fiscal;

namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface do pagamento do recibo, representada no banco pela tabela "InvoiceCore.InvoicePayment".
    /// </summary>
    public interface IInvoicePayment
    {
        /// <summary>
        /// PaymentType values are not contiguous, so do not cast from indexes.
        /// </summary>
        PaymentType PaymentType { get; }//Código enumerado do tipo de pagamento
        double Value { get; }//Valor do pagamento
    }
}
