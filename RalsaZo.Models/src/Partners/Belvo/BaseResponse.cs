/*
 * Common base for partner responses: field, code and message strings, an errors list of
 * code/message pairs, session and expiry strings, token-generation data and a request id, all null
 * until set.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Belvo
{
    [IgnoreAngularGenerator]
    public class BaseResponse
    {
        public string field { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public string session { get; set; }
        public string expiry { get; set; }
        public TokenGenerationData token_generation_data { get; set; }
        public string request_id { get; set; }
        public List<BelvoBaseResponseError> errors { get; set;}
    }

    public class BelvoBaseResponseError
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
