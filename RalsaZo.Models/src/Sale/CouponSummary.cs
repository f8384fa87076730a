using System;

using Newtonsoft.Json;

namespace RalsaZo.Models.Sale
{

    /// <summary>
    /// Grid row for the coupon list; only the fields without JsonIgnore are serialized in JSON
    /// responses.
    /// </summary>
    public class CouponSummary
    {

        public int CouponID { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Kept out of JSON output, so it is used server-side, for example to build
        /// PaymentDescription.
        /// </summary>
        [JsonIgnoreAttribute]
        public string ClientName { get; set; }

        /// <summary>
        /// Also kept out of JSON output; a client cannot see cancellation from this row's JSON.
        /// </summary>
        [JsonIgnoreAttribute]
        public bool Canceled { get; set; }

        //Colunha Valor
        public decimal Value { get; set; }

        //Coluna Pagamento - Será o nome do cliente e a de forma de pagamento
        public string PaymentDescription { get; set; }

        /// <summary>
        /// String com o documento do cliente, sendo CPF ou CNPJ.
        /// </summary>
        public string Document { get; set; }
    }
}
