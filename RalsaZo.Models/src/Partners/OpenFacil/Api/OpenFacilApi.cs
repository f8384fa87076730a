/*
 * Request and response bodies for the OpenFacil API: login, partner and customer keys, customer
 * data, transaction status, and transaction creation that returns a base64 code. With no
 * JsonProperty attributes, Newtonsoft reads and writes the JSON keys exactly as these property
 * names are spelled.
 */
using System;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.OpenFacil.Api
{
    public class LoginRequest
    {
        public string email { get; set; }

        public string password { get; set; }

        /// <summary>
        /// Fills both fields with fixed values, so a new instance needs no assignment before it is
        /// sent.
        /// </summary>
        public LoginRequest()
        {
            this.email = "backend@example.com";
            this.password = "<OPENFACIL_PASSWORD>";
        }
    }

    public class LoginResponse
    {
        public string bearer_token { get; set; }
    }

    public class KeyResponse
    {
        public string partner_key { get; set; }
    }

    public class Customer
    {
        public string name { get; set; }
        public string referenceid { get; set; }
        public string email { get; set; }
        public string phone { get; set; }

        /// <summary>
        /// JsonIgnore keeps the token out of both serialized and deserialized JSON, so it travels
        /// only on the object in memory.
        /// </summary>
        [JsonIgnore]
        public string token { get; set; }
    }

    public class CustomerKeyResponse
    {
        public string customer_key { get; set; }
    }

    public class StatusResponse
    {
        public string transactionrefid { get; set; }
        public string status { get; set; }
        public DateTime expiresAt { get; set; }
        public DateTime lastchange { get; set; }
    }

    public class CreateTransactionRequest
    {
        public string transactionrefid { get; set; }
        public decimal value { get; set; }
        public string wallet { get; set; }
    }

    public class CreateTransactionResponse
    {
        public string code_base64 { get; set; }
    }
}
