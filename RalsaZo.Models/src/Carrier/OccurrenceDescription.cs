/*
 * The two enums number shared names differently: CreateOrder is 4 in OccurrenceDescriptionId but 5
 * in OccurrenceEventEnum, so casting 4 from the first to the second yields EtiquetaSolicitada.
 * Delivery and InTransit also differ between them.
 */
namespace RalsaZo.Models.Carrier
{
    /// <summary>
    /// Identification of occurrence descriptions
    /// </summary>
    public enum OccurrenceDescriptionId
    {
        ColetaSolicitada = 1,
        Despachado = 2,
        Entregue = 3,
        CreateOrder = 4,
        Delivery = 5,
        InTransit = 6,
    }

    public enum OccurrenceEventEnum
    {
        ColetaSolicitada = 1,
        Despachado = 2,
        Entregue = 3,
        EtiquetaSolicitada = 4,
        CreateOrder = 5,
        Delivery = 6,
        FINISHED = 7,
        InTransit = 8,
        PLP_CREATED = 9,
        POSTED = 10,
        RETURNED = 11,
        TAG_GENERATED = 12,
    }
}
