/*
 * Plain data shapes for the JamesDelivery partner: a login record carrying credentials, identity
 * and token, and an authorizer payload that pairs a partner token with a list of orders.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryAuth
    {
        public string user { get; set; }
        public string password { get; set; }
        public int type { get; set; }
        public long id { get; set; }
        public string email { get; set; }
        public string token { get; set; }
        public string name { get; set; }

        
    }

    public class JamesDeliveryAuthorizer
    {
        public string tokenPartner { get; set; }
        public List<JamesDeliveryAuthorizerOrder> orders { get; set; }
    }

    public class JamesDeliveryAuthorizerOrder
    {
        public string codPrePedido { get; set; }
        /// <summary>
        /// Decimal keeps the order total exact, so a value like 10.10 picks up no binary rounding.
        /// </summary>
        public Decimal valorTotal { get; set; }
        public List<JamesDeliveryAuthorizerItems> lstItem { get; set; }
    }

     
}
