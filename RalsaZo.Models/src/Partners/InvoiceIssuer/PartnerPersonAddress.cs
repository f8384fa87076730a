/*
 * Declares an empty class that holds no data and defines no behaviour.
 */
namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    public class PartnerPersonAddress
    {
    }
}
