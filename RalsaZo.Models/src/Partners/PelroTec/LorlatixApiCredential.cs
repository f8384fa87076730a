/*
 * API shape of a credential: token, optional order id and date, personal data, a size, and a
 * product list where each product is a name and a quantity.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.PelroTec
{
    public class LorlatixApiCredential
    {
        public string token { get; set; }

        public int? orderId { get; set; }

        public string cpf { get; set; }

        public string document { get; set; }

        public string fullName { get; set; }

        public string email { get; set; }

        public DateTime? orderDate { get; set; }

        public string size { get; set; }

        public List<LorlatixApiCredentialProducts> products { get; set; }
    }

    public class LorlatixApiCredentialProducts
    {
        public string productName { get; set; }

        /// <summary>
        /// Quantity is held as text, so this type does not check that it is a number.
        /// </summary>
        public string quantity { get; set; }
    }
}
