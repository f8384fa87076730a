/*
 * Stores PBM authorization records and their links to coupon items, and fills three fields of a
 * PBMAuth from the JSON list of labeled items held in its AuthData. ParsePbmAuthData drives the
 * parsing: it deserializes the list, looks up each field by its label, and passes the raw text to
 * ParseString or ParseDate for cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;

namespace RalsaZo.Business.Pos
{
    public class PBMAuthBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PBMAuthBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public int Insert(PBMAuth pbmAuth)
        {
            return new PBMAuthDataAccess(installAttributes, logger).Insert(pbmAuth);
        }

        public void InsertCouponItemPBMAuth(CouponItemPBMAuth couponItemPBMAuth)
        {
            new CouponItemPBMAuthDataAccess(installAttributes, logger).Insert(couponItemPBMAuth);
        }

        public void ParsePbmAuthData(PBMAuth pbmAuth)
        {
            // A null or empty AuthData leaves all three fields untouched rather than clearing
            // them.
            if (string.IsNullOrEmpty(pbmAuth.AuthData))
            {
                return;
            }

            var pbmAuthItemList = JsonHelper.Deserialize<List<PBMAuthItem>>(pbmAuth.AuthData);

            // Each lookup takes the first item whose label matches. A missing label yields null
            // through the null-conditional operator, and the helpers turn that into a null field.
            pbmAuth.PbmAuthorizationCode = ParseString(pbmAuthItemList.FirstOrDefault(a => a.Label.Equals("1030"))?.Value);
            pbmAuth.TransactionDate = ParseDate(pbmAuthItemList.FirstOrDefault(a => a.Label.Equals("105"))?.Value);
            pbmAuth.NfceAuthorizationCode = ParseString(pbmAuthItemList.FirstOrDefault(a => a.Label.Equals("952"))?.Value);
        }

        private string ParseString(string text)
        {
            // Blank or whitespace-only values become null; any other value is trimmed of
            // surrounding whitespace.
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            return text.Trim();
        }

        /// <summary>
        /// Accepts only text of exactly 14 characters that parses to a non-zero number. The digits
        /// are regrouped by the custom numeric format into 4-2-2 and 2-2-2 groups, so
        /// "12345678901234" becomes "1234-56-78 90:12:34" before the final parse. The length is
        /// checked on the original text, so leading zeros count toward the 14.
        /// </summary>
        private DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var size = Library.Parser.ToInt64(text);

            if (size == 0 || text.Length != 14)
            {
                return null;
            }

            var date = string.Empty;

            if (text.Length == 14)
            {
                date = size.ToString("0000-00-00 00:00:00");
            }
            else
            {
                return null;
            }

            return Library.Parser.ToDateTimeNullable(date);
        }
    }
}
