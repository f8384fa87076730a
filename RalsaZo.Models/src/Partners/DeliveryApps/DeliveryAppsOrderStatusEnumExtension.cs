/*
 * Turns a status string sent by a delivery partner into the shared DeliveryAppsOrderStatusEnum.
 * From is the entry point: it rejects null or empty text, then picks a private mapper by partner.
 * Each mapper lowercases the text and matches it against that partner's vocabulary. Text a mapper
 * does not list becomes Unknown rather than an error, so only null or empty input throws.
 */
using System;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    /// <summary>
    /// Extension holder; the mapping tables live in the private From* methods below.
    /// </summary>
    public static class DeliveryAppsOrderStatusEnumExtension
    {
        /// <summary>
        /// The result depends only on partner and str. For example, partner Rappi with
        /// "CANCEL_BY_USER" is lowercased to "cancel_by_user" in FromRappi and returns Cancelled,
        /// while "on_the_way" for the same partner returns Unknown.
        /// </summary>
        public static DeliveryAppsOrderStatusEnum From(this DeliveryAppsOrderStatusEnum type, PartnersEnum partner, string str)
        {
            // This guard must run first because every mapper calls str.ToLower(), which cannot run
            // on null. An empty string would otherwise just map to Unknown, but here it throws
            // too.
            if (string.IsNullOrEmpty(str))
            {
                throw new Exception("DeliveryAppsOrderStatusEnum não pode ser nulo ou vazio!");
            }

            switch (partner)
            {
                case PartnersEnum.IFood:
                    return FromIFood(str);

                case PartnersEnum.UberEats:
                    return FromUberEats(str);

                case PartnersEnum.Rappi:
                    return FromRappi(str);

                case PartnersEnum.JamesDelivery:
                    return FromJamesDelivery(str);

                case PartnersEnum.AnotaAI:
                    return FromAnotaAI(str);

                // PedePronto, OpenDelivery, DeliveryLab and AppJusto all share the
                // FromOpenDelivery vocabulary, so a change there affects all four.
                case PartnersEnum.PedePronto:
                    return FromOpenDelivery(str);

                case PartnersEnum.OpenDelivery:
                    return FromOpenDelivery(str);

                case PartnersEnum.DeliveryLab:
                    return FromOpenDelivery(str);

                case PartnersEnum.AppJusto:
                    return FromOpenDelivery(str);

                // Any partner without its own case, including any added to PartnersEnum later, is
                // read with the iFood vocabulary. A partner using different words needs its own
                // case here, or its statuses mostly come back Unknown.
                default:
                    return FromIFood(str);
            }
        }

        /// <summary>
        /// Matching ignores case, so "READY_TO_PICKUP" and "ready_to_pickup" both give
        /// ReadyToDelivery. "confirmed" gives Confirmation, and the names of the enum values differ
        /// from the partner words in several cases.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromIFood(string str)
        {
            switch (str.ToLower())
            {
                case "placed":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "acknowledgment":
                    return DeliveryAppsOrderStatusEnum.Acknowledgment;
                case "integration":
                    return DeliveryAppsOrderStatusEnum.Integration;
                case "confirmed":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "dispatched":
                    return DeliveryAppsOrderStatusEnum.Dispatch;
                case "ready_to_pickup":
                    return DeliveryAppsOrderStatusEnum.ReadyToDelivery;
                case "rejection":
                    return DeliveryAppsOrderStatusEnum.Rejection;
                case "request_driver":
                    return DeliveryAppsOrderStatusEnum.DriverRequest;
                case "request_driver_availability":
                    return DeliveryAppsOrderStatusEnum.DriverAvailability;
                case "request_driver_success":
                    return DeliveryAppsOrderStatusEnum.DriverSuccess;
                case "request_driver_failed":
                    return DeliveryAppsOrderStatusEnum.DriverFailed;
                case "cancellation_requested":
                    return DeliveryAppsOrderStatusEnum.CancellationRequested;
                case "consumer_cancellation_requested":
                    return DeliveryAppsOrderStatusEnum.ConsumerCancellationRequested;
                case "cancellation_request_failed":
                    return DeliveryAppsOrderStatusEnum.CancellationRequestFailed;
                case "pickup_area_assigned":
                    return DeliveryAppsOrderStatusEnum.PickupAreaAssigned;
                case "cancelled":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                case "concluded":
                    return DeliveryAppsOrderStatusEnum.Concluded;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        private static DeliveryAppsOrderStatusEnum FromGoomer(string str)
        {
            switch (str.ToLower())
            {
                case "pending":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "accepted":
                    return DeliveryAppsOrderStatusEnum.Integration;
                case "preparing":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "delivering":
                    return DeliveryAppsOrderStatusEnum.Dispatch;
                case "canceled":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                case "finished":
                    return DeliveryAppsOrderStatusEnum.Concluded;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// Only five statuses are recognised. "accepted" maps straight to Confirmation and "denied"
        /// to Rejection; intermediate states such as dispatch come back Unknown.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromUberEats(string str)
        {
            switch (str.ToLower())
            {
                case "created":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "accepted":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "denied":
                    return DeliveryAppsOrderStatusEnum.Rejection;
                case "canceled":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                case "finished":
                    return DeliveryAppsOrderStatusEnum.Concluded;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// "ready" maps to Integration while "ready_for_pickup" maps to ReadyToDelivery, so the two
        /// must not be confused. The ten cancel variants all become Cancelled, so the enum alone no
        /// longer shows which kind of cancellation it was.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromRappi(string str)
        {
            switch (str.ToLower())
            {
                case "created":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "ready":
                    return DeliveryAppsOrderStatusEnum.Integration;
                case "taken":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "sent":
                    return DeliveryAppsOrderStatusEnum.Dispatch;
                case "ready_for_pickup":
                    return DeliveryAppsOrderStatusEnum.ReadyToDelivery;
                case "rejected":
                    return DeliveryAppsOrderStatusEnum.Rejection;
                case "cancel_by_user":
                case "canceled_with_charge":
                case "cancel_without_charges":
                case "cancel_by_support":
                case "canceled_from_cms":
                case "cancel_by_support_with_charge":
                case "cancel_by_application_user":
                case "canceled_by_fraud_automation":
                case "canceled_store_closed":
                case "cancel_by_sk_with_charge":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// Only "placed" is recognised; any other text from this partner returns Unknown.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromJamesDelivery(string str)
        {
            switch (str.ToLower())
            {
                case "placed":
                    return DeliveryAppsOrderStatusEnum.Placed;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// Statuses arrive as digit strings and must match exactly: "1" gives Confirmation, but
        /// "01", " 1" or "7" give Unknown. ToLower has no effect on digits.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromAnotaAI(string str)
        {
            switch (str.ToLower())
            {
                case "0":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "1":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "2":
                    return DeliveryAppsOrderStatusEnum.Dispatch;
                case "3":
                    return DeliveryAppsOrderStatusEnum.Concluded;
                case "4":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                case "5":
                    return DeliveryAppsOrderStatusEnum.Rejection;
                case "6":
                    return DeliveryAppsOrderStatusEnum.CancellationRequested;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// The words differ from iFood for the same enum values: "order_cancellation_request" gives
        /// ConsumerCancellationRequested, "cancellation_request_denied" gives
        /// CancellationRequestFailed, and "created" gives Placed.
        /// </summary>
        private static DeliveryAppsOrderStatusEnum FromOpenDelivery(string str)
        {
            switch (str.ToLower())
            {
                case "created":
                    return DeliveryAppsOrderStatusEnum.Placed;
                case "confirmed":
                    return DeliveryAppsOrderStatusEnum.Confirmation;
                case "dispatched":
                    return DeliveryAppsOrderStatusEnum.Dispatch;
                case "ready_for_pickup":
                    return DeliveryAppsOrderStatusEnum.ReadyToDelivery;
                case "request_driver":
                    return DeliveryAppsOrderStatusEnum.DriverRequest;
                case "cancellation_requested":
                    return DeliveryAppsOrderStatusEnum.CancellationRequested;
                case "order_cancellation_request":
                    return DeliveryAppsOrderStatusEnum.ConsumerCancellationRequested;
                case "cancellation_request_denied":
                    return DeliveryAppsOrderStatusEnum.CancellationRequestFailed;
                case "pickup_area_assigned":
                    return DeliveryAppsOrderStatusEnum.PickupAreaAssigned;
                case "cancelled":
                    return DeliveryAppsOrderStatusEnum.Cancelled;
                case "concluded":
                    return DeliveryAppsOrderStatusEnum.Concluded;
                default:
                    return DeliveryAppsOrderStatusEnum.Unknown;
            }
        }
    }
}
