/*
 * Tax figures per NCM for invoices: four doubles for federal, imported, state and municipal, plus
 * key, version and source text; NCM is held as a long.
 */
namespace RalsaZo.Models.Fiscal
{
    public interface ITaxIBPTInvoice
    {
        long NCM { get; }
        int Exception { get; }
        string Description { get; }
        double Federal { get; }
        double Imported { get; }
        double State { get; }
        double Municipal { get; }
        string Key { get; }
        string Version { get; }
        string Source { get; }
    }
}
