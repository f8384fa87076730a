/*
 * Payment types: Dinheiro is set to 1 and the rest count up implicitly to Pix at 20, so inserting
 * a member mid-list renumbers every later one.
 */
namespace RalsaZo.Models.Financial
{
    public enum B2cPaymentTypesEnum
    {
        Dinheiro = 1,
        Vale,
        CartaoCredito,
        Cheque,
        CartaoDebito,
        CartaoBeneficio,
        Boleto,
        Deposito,
        PagamentoDigital,
        TEF,
        Transferencia,
        Fiado,
        Card,
        Invoice,
        None,
        NotApplicable,
        NotDefined,
        PaymenInInvoice,
        PaymentWithCreditCard,
        Pix,
    }
}
