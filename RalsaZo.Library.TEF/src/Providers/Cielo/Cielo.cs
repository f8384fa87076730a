/*
 * Turns a Cielo JSON response into CieloData for the shared TEFProvider contract and reports the
 * provider type as Cielo. Parsing accepts either one JSON object or an array of them, and returns
 * null instead of throwing when neither shape fits.
 */
using RalsaZo.Library.TEF.Models;
using RalsaZo.Library.TEF.Models.Cielo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Library.TEF.Providers.Cielo
{
    public class Cielo : TEFProvider
    {

        #region protected members

        public override TEFTypeEnum TEFType { get { return TEFTypeEnum.Cielo; } }


        #endregion

        #region public methods

        /// <summary>
        /// Tries the JSON as a single object first, then as an array whose first element is taken;
        /// any failure in both shapes yields null rather than an exception.
        /// </summary>
        public override TEFData ParseJsonData(string json)
        {
            try
            {
                // A JSON array makes this call throw, which sends control to the array attempt
                // below. A null string throws here and again below, so it also ends as null.
                return JsonConvert.DeserializeObject<CieloData>(json);
            }
            catch
            {
                try
                {
                    // An empty array gives null through FirstOrDefault.
                    return JsonConvert.DeserializeObject<List<CieloData>>(json).FirstOrDefault();
                }
                catch
                {
                    // The bare catch swallows every exception, so callers get the same null for
                    // malformed text, an unsupported shape or an empty array, and cannot tell
                    // these apart.
                    return null;
                }
            }
        }

        public override TEFResponse SetConfig(TEFConfig tefConfig) { throw new NotImplementedException(); }
        public override TEFResponse GetManagementMenu(TEFRequest tefRequest) { throw new NotImplementedException(); }
        public override TEFResponse StartTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse ContinueTransaction(string returnValue) { throw new NotImplementedException(); }
        public override TEFResponse ConfirmTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse CancelTransaction(TEFRequest tefRequest, DateTime tefDate) { throw new NotImplementedException(); }
        public override TEFResponse GetPendentTransactions(TEFRequest tefRequest) { throw new NotImplementedException(); }

        #endregion

    }
}
