/*
 * Declares an empty class that holds no data and defines no behaviour.
 */
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class StoreLoadIngestionResponse
    {
    }
}
