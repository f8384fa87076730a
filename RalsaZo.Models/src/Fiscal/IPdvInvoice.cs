/*
 * Read-only Pdv data for invoices: ID, name, key control and stock location.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface IPdvInvoice
    {
        int PdvID { get; }
        string Name { get; }
        string KeyControl { get; }
        int StockLocationID { get; }
    }
}
