/*
 * Payment states, from not yet requested through paid, cancelled or expired, plus unknown.
 */
using RalsaZo.Common;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Partners.Marvin
{
    enum PaymentStatus { NOT_REQUESTED, WAITING_PAYMENT, PAYMENT_PROCESSING, PAID, CANCELLED, EXPIRED, UNKNOWN }
}
