/*
 * Bcash error code and description mapped from "code" and "description"; BcashErrorList has no
 * attribute, so its JSON name is "list".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BCash
{
    public class BcashErrorList
    {
         public List<BcashError> list { get; set; }
    }

    public class BcashError
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }
}
