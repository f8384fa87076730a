/*
 * PayGo TEF provider: ParseJsonData uses Json.NET to turn the JSON kept with a payment, a list of
 * parameterName/parameterValue pairs, into PayGoTEFData.
 */
using RalsaZo.Library.TEF.Models;
using RalsaZo.Library.TEF.Models.PayGo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Library.TEF.Providers.PayGo
{
    /// <summary>
    /// PayGo results reach the desktop as JSON saved with the payment; the desktop only reads them.
    /// </summary>
    public class PayGo : TEFProvider
    {
        /// <summary>
        /// Fixed to PayGo for every instance.
        /// </summary>
        public override TEFTypeEnum TEFType { get { return TEFTypeEnum.PayGo; } }

        /// <summary>
        /// Input must be a JSON array; a single object fails to deserialize into the list and gives
        /// null.
        /// </summary>
        public override TEFData ParseJsonData(string json)
        {
            try
            {
                // Json.NET matches property names case-insensitively and ignores unknown ones.
                return new PayGoTEFData(JsonConvert.DeserializeObject<List<PayGoParameter>>(json));
            }
            catch
            {
                // Every failure, whether malformed JSON or an exception from PayGoTEFData, ends as
                // null, so callers must check for null instead of catching.
                return null;
            }
        }

        public override TEFResponse SetConfig(TEFConfig tefConfig) { throw new NotImplementedException(); }
        public override TEFResponse GetManagementMenu(TEFRequest tefRequest) { throw new NotImplementedException(); }
        public override TEFResponse StartTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse ContinueTransaction(string returnValue) { throw new NotImplementedException(); }
        public override TEFResponse ConfirmTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse CancelTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse GetPendentTransactions(TEFRequest tefRequest) { throw new NotImplementedException(); }
    }
}
