/*
 * Read-only transaction nature with its name and operation type ID.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface ITransactionNatureInvoice
    {
        int TransactionNatureID { get; }

        string Name { get; }

        int OperationTypeID { get; }
    }
}
