/*
 * Request body carrying a single deposited amount, which Newtonsoft.Json writes under the key
 * named in its JsonProperty attribute.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;

using System;


namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class ActivateBankAccount
    {
        [JsonProperty("ValorDeposito")]
        public Double DepositedAmount { get; set; }
    }
}
