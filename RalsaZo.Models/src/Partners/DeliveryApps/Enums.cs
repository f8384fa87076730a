/*
 * Shared enums for delivery app integrations: store link status, order lifecycle states,
 * fulfilment modes, stock item filters, menu node kinds and service kinds. Most set explicit
 * numbers; LinkedStockItemsType relies on implicit numbering from 0.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public enum DeliveryAppsStatusEnum
    {
        OK = 0,
        PendingOnRalsaZo = 1,
        PendingOnApp = 2,
        Active = 3,
    }

    public enum DeliveryAppsOrderStatusEnum
    {
        /// <summary>
        /// Unknown is 0 and so the default; Undefined at 50 is a separate value.
        /// </summary>
        Unknown = 0,
        Placed = 1,
        Acknowledgment = 2,
        Integration = 3,
        Confirmation = 4,
        Dispatch = 5,
        ReadyToDelivery = 6,
        Rejection = 7,
        DriverAvailability = 8,
        DriverRequest = 9,
        DriverSuccess = 10,
        DriverFailed = 11,
        CancellationRequested = 12,
        CancellationRequestFailed = 13,
        ConsumerCancellationRequested = 14,
        ConsumerCancellationAccepted = 15,
        ConsumerCancellationDenied = 16,
        PickupAreaAssigned = 17,
        /// <summary>
        /// Several states appear under more than one name with different numbers, such as Cancelled
        /// 18 and Canceled 25, or Placed 1, OrderPlaced 37 and PlacedOrder 40; a check for one
        /// never matches the others.
        /// </summary>
        Cancelled = 18,
        Deny = 19,
        Error = 20,
        Concluded = 21,
        Picking = 22,
        PickedOut = 23,
        ReadyToBill = 24,
        Canceled = 25,
        CancellationSolicitationAccepted = 26,
        CancellationSolicitationDenied = 27,
        CancellationSolicitationRejected = 28,
        CancellationSolicitationRequested = 29,
        Confirmed = 30,
        ConsumerCanceled = 31,
        CooledDown = 32,
        Denied = 33,
        Dispatched = 34,
        DriverAssigned = 35,
        NEW = 36,
        OrderPlaced = 37,
        OutForDelivery = 38,
        OutForDeliveryReasonCanceled = 39,
        PlacedOrder = 40,
        Prepared = 41,
        Preview = 42,
        RapSolicitado = 43,
        Ready = 44,
        ReadyPickup = 45,
        Received = 46,
        Rejected = 47,
        RejectedByStore = 48,
        SentToDriver = 49,
        Undefined = 50,
    }

    public enum DeliveryAppsDeliveryEnum
    {
        /// <summary>
        /// DeliveryRestaurant is 0 and thus the default; Undefined is 8, not 0.
        /// </summary>
        DeliveryRestaurant = 0,
        DeliveryPartner = 1,
        TakeOut = 2,
        InDoor = 3,
        DriveThru = 4,
        DELIVERY = 5,
        PICK_UP_OR_DEFAULT = 6,
        PickUp = 7,
        Undefined = 8,
    }

    public enum LinkedStockItemsType
    {
        /// <summary>
        /// No explicit values, so these are 0 to 3 by position; inserting a member shifts every
        /// later number.
        /// </summary>
        ALL_ITEMS,
        ONLY_LINKED_ITEMS,
        ONLY_NOT_LINKED_ITEMS,
        CHANGED_PRICE_ITEMS
    }

    public enum MenuType
    {
        Category = 0,
        Item = 1,
        ItemOffer = 2,
        Group = 3,
        Option = 4
    }

    public enum ServiceType
    {
        /// <summary>
        /// Menu is 0 and thus the default value.
        /// </summary>
        Menu= 0,
        Service = 1,
        ServiceArea = 2,
        ServiceHours = 3,
        Availability = 4,
        Company = 5,
        HOUR = 6,
        Merchant = 7,
    }
}
