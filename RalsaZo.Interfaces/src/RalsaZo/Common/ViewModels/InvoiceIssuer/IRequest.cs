/*
 * Shared fields inherited by the cancel, correct, print, inquire, issue and skip requests: token,
 * IBGE city code, state, environment and invoice model.
 */
using RalsaZo.Enums;
using RalsaZo.Enums.InvoiceIssuer;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IRequest
    {
        string Token { get; }
        int CityIbgeCode { get; }
        State State { get; }
        Environment Environment { get; }
        InvoiceModel InvoiceModel { get; }
    }
}
