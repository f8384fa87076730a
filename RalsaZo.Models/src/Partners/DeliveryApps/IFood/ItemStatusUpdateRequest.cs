/*
 * Carries only a status string for an item update. Allowed values are not checked here.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class ItemStatusUpdateRequest
    {
        public string status { get; set; } //https://developer.ifood.com.br/pt-BR/docs/guides/modules/catalog/itens/status
    }
}
