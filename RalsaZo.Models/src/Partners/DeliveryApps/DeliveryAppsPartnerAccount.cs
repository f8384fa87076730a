/*
 * Holds one merchant's connection to a delivery partner in a single object. It stores login and
 * API credentials, access and refresh tokens with their expiry time, authorization-flow values,
 * integration ids, and the merchant's catalogue, categories and time periods. The only logic is
 * IsTokenExpired, which compares the stored expiry with the current local time.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsPartnerAccount
    {
        public PartnersEnum                     Partner                   { get; set; }
        public string                           MerchantId                { get; set; }
        public string                           Username                  { get; set; }
        public string                           Password                  { get; set; }
        public string                           CatalogId                 { get; set; }
        public string                           Token                     { get; set; }
        public string                           RefreshToken              { get; set; }
        /// <summary>
        /// This is not nullable, so an account never given a value holds DateTime.MinValue and
        /// IsTokenExpired reports true.
        /// </summary>
        public DateTime                         ExpiredToken              { get; set; }
        public bool                             IsActive                  { get; set; }
        public int                              PaymentTypeID             { get; set; }
        public bool                             WantTakeout               { get; set; }
        /// <summary>
        /// The token counts as expired once the current local time reaches ExpiredToken. With an
        /// expiry of 10:00, a check at 09:59:30 gives -0.5 minutes and returns false, while a check
        /// at 10:00:00 gives 0 and returns true. Subtract ignores DateTimeKind, so ExpiredToken
        /// must hold local time for this comparison to be right.
        /// </summary>
        public bool                             IsTokenExpired
        {
            get { return DateTime.Now.Subtract(ExpiredToken).TotalMinutes >= 0; }
        }
        public string                           AuthorizationUrl          { get; set; }
        public string                           AuthorizationCode         { get; set; }
        public string                           AuthorizationCodeReturn   { get; set; }
        public string                           MerchantDescription       { get; set; }
        public int                              AveragePreparationTime    { get; set; }
        public string                           AwsAccessKeyId            { get; set; }
        public string                           AwsSecretAccessKey        { get; set; }
        public string                           IntegrationId             { get; set; }
        public string                           IntegrationStockId        { get; set; }
        public string                           TokenPartner              { get; set; }
        /// <summary>
        /// Both timestamps are nullable, so null marks a value that was never set rather than a
        /// real date.
        /// </summary>
        public DateTime?                        LastSearchDate            { get; set; }
        public DateTime?                        LastModifiedAddressDate   { get; set; }
        public DeliveryAppsMerchant             Merchant                  { get; set; }
        public List<DeliveryAppsMerchantCategory> MerchantCategories      { get; set; }
        public List<TimePeriods>                TimePeriods               { get; set; }
    }
}
