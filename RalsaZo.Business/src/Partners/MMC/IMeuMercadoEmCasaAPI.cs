/*
 * Contract for a marketplace integration: query and update products, fetch events and acknowledge
 * them, and load a single order by its ID.
 */
using System.Collections.Generic;
using RalsaZo.Models.Partners.MMC;

namespace RalsaZo.Business.Partners.MMC
{
    public interface IMeuMercadoEmCasaAPI
    {
        IEnumerable<ProductQueryResponse> QueryProducts(string queryString);
        IEnumerable<UpdateProductResponse> UpdateProducts(IEnumerable<UpdateProductRequest> productList);
        IEnumerable<EventResponse> GetEvents();
        GenericResponse PostEventKnowledgment(IEnumerable<EventKnowldgmentRequest> requests);
        Order GetOrderById(string orderId);
    }
}
