/*
 * Product record whose Partners list holds the Partner entries linked to it; the list stays null
 * when its key is absent.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Partners.Brivato
{
    public class Product
    {
        [JsonProperty("IdProduto")]
        public String ProductID { get; set; }

        [JsonProperty("Descricao")]
        public String Description { get; set; }

        [JsonProperty("Parceiros")]
        public List<Partner> Partners { get; set; }
    }
}
