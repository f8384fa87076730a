/*
 * Goomer order-handling payloads: a list of order ids, the order's customer and extras, and
 * single-field bodies for accepting (with an external id), denying (with a message), updating
 * status, and cancelling (with a reason).
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.Goomer
{
    [Common.IgnoreAngularGenerator]
    public class OrderList
    {
        public List<int> orders { get; set; }
    }

    /// <summary>
    /// Shares its name with Cora's Customer; code importing both namespaces must qualify it.
    /// </summary>
    [Common.IgnoreAngularGenerator]
    public class Customer
    {
        public string phone { get; set; }
        public string cpf { get; set; }
        public string name { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Extra
    {
        public string name { get; set; }
        /// <summary>
        /// A decimal here, while menu prices are float?, so moving a value between them needs a
        /// cast.
        /// </summary>
        public decimal price { get; set; }
        public string code { get; set; }
        public int quantity { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class AcceptRequest
    {
        public string externalId { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class DenyRequest
    {
        public string message { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class UpdateRequest
    {
        public string status { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class CancelRequest
    {
        public string reason { get; set; }
    }
}
