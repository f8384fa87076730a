/*
 * Item update body: a merchantId string, name, description, a price object and a list of
 * schedules.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    //https://developer.ifood.com.br/pt-BR/docs/guides/modules/catalog/itens/
    [IgnoreAngularGenerator]
    public class ItemUpdateRequest
    {
        public string merchantId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public ItemPriceRequest price { get; set; }
        /// <summary>
        /// Each schedule built through the ItemScheduleRequest constructor writes today's local
        /// date and the machine's offset into its hour strings.
        /// </summary>
        public List<ItemScheduleRequest> schedules { get; set; }
    }
}
