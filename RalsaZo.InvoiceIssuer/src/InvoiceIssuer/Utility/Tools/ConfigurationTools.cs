/*
 * Turns configuration keys into values and S3 storage settings. GetString reads one key, falls
 * back to a default, and can throw when the result is null or empty. GetS3Config maps each
 * S3Places value to a pair of bucket keys and a key prefix. It reads both keys through GetString
 * with validation on, so a missing bucket or URL setting surfaces as an InvalidOperationException
 * that names the key. Most prefixes embed the install ID, and the shared CDN bucket backs several
 * places that differ only by folder.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using Microsoft.Extensions.Configuration;
using System;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class ConfigurationTools
    {
        /// <summary>
        /// Returns the raw configuration string for name when the key exists, otherwise
        /// defaultValue. With validate set, it throws InvalidOperationException both for an absent
        /// key with no default and for a key that is present but empty; without validate, it can
        /// return null.
        /// </summary>
        public static string GetString(IConfiguration configuration, string name, string defaultValue = null, bool validate = false)
        {
            // The indexer yields null for an absent key, which is the only case where defaultValue
            // is used; a key set to an empty string keeps that empty string.
            string value = configuration[name];
            string valueConv = defaultValue;
            if (value is not null)
                valueConv = value.ToString();

            // Validation checks the final value, so a non-empty defaultValue satisfies it even
            // when the key is missing.
            if (validate && string.IsNullOrEmpty(valueConv))
                throw new InvalidOperationException($"Chave \"{name}\" do arquivo de config não preenchida");

            return valueConv;
        }

        /// <summary>
        /// Builds the S3Config for one storage place from the place, the bucket name, the base URL
        /// and a key prefix. Every case reads its two keys with validation, so the call throws
        /// before constructing anything when either key is missing or empty. Example:
        /// InstallProducts with installID 42 gives the prefix "files/42/products" in the S3_CDN
        /// bucket.
        /// </summary>
        public static S3Config GetS3Config(IConfiguration configuration, S3Places s3Place, int installID)
        {
            switch (s3Place)
            {
                // The install-scoped CDN places share one bucket and differ only in the folder
                // after files/{installID}, so changing a folder here changes where that kind of
                // file is stored or looked up.
                case S3Places.InstalEcommerce:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/ecommerce"
                        );

                case S3Places.InstallProducts:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/products"
                        );

                case S3Places.InstallProfile:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/profile"
                        );

                case S3Places.InstallUsers:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/users"
                        );

                case S3Places.XmlInvoice:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/xmlInvoice"
                        );

                // BaseCdn points at the files folder itself, above every install folder, and
                // ignores installID.
                case S3Places.BaseCdn:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files"
                        );

                // Certificates use the separate private bucket under a fixed prefix, so installID
                // plays no part in this place's prefix.
                case S3Places.Certificate:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_PRIVATE_Bucket", validate: true),
                        GetString(configuration, "S3_PRIVATE_Url", validate: true),
                        $"certificates"
                        );

                // Same log bucket as RalsaZoLog, but scoped per install.
                case S3Places.LogCyraRel:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_LOG_Bucket", validate: true),
                        GetString(configuration, "S3_LOG_Url", validate: true),
                        $"cyrarel/{installID}"
                        );

                // Sync requests and responses share one bucket and are split by folder under the
                // install ID; installID 7 gives "7/request" and "7/response".
                case S3Places.SyncRequest:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_SYNC_Bucket", validate: true),
                        GetString(configuration, "S3_SYNC_Url", validate: true),
                        $"{installID}/request"
                        );

                case S3Places.SyncResponse:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_SYNC_Bucket", validate: true),
                        GetString(configuration, "S3_SYNC_Url", validate: true),
                        $"{installID}/response"
                        );

                // The prefix starts with the server's local date from DateTime.Now, not UTC,
                // followed by the install ID. For installID 42 it is the current day as yyyy-MM-dd
                // then "/42", so calls on either side of local midnight yield different prefixes.
                case S3Places.TempNew:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_TEMP_Bucket", validate: true),
                        GetString(configuration, "S3_TEMP_Url", validate: true),
                        $"{DateTime.Now:yyyy-MM-dd}/{installID}"
                        );

                // ImportData, ErpDocument, Brarito and InvoiceConsult each use their own bucket
                // with the bare install ID as prefix.
                case S3Places.ImportData:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_IMPORT_Bucket", validate: true),
                        GetString(configuration, "S3_IMPORT_Url", validate: true),
                        $"{installID}"
                        );

                // Sftp, DeliveryApp and RalsaZoLog use an empty prefix, so paths are at the
                // bucket root.
                case S3Places.Sftp:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_SFTP_Bucket", validate: true),
                        GetString(configuration, "S3_SFTP_Url", validate: true),
                        $""
                        );

                case S3Places.DeliveryApp:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_DELIVERY_Bucket", validate: true),
                        GetString(configuration, "S3_DELIVERY_Url", validate: true),
                        $""
                        );

                case S3Places.RalsaZoLog:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_LOG_Bucket", validate: true),
                        GetString(configuration, "S3_LOG_Url", validate: true),
                        $""
                        );

                case S3Places.ErpDocument:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_ERP_DOCUMENTS_Bucket", validate: true),
                        GetString(configuration, "S3_ERP_DOCUMENTS_Url", validate: true),
                        $"{installID}"
                        );

                case S3Places.Brarito:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_BRARITO_Bucket", validate: true),
                        GetString(configuration, "S3_BRARITO_Url", validate: true),
                        $"{installID}"
                        );

                case S3Places.InvoiceConsult:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_INVOICECONSULT_Bucket", validate: true),
                        GetString(configuration, "S3_INVOICECONSULT_Url", validate: true),
                        $"{installID}"
                        );

                // Contingency-saved and by-order-saved invoices nest under the XmlInvoice folder
                // of the same CDN bucket, so their keys fall inside XmlInvoice's prefix.
                case S3Places.InvoiceContingencySave:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/xmlInvoice/contingencySave"
                        );

                case S3Places.InvoiceByOrderySave:
                    return new S3Config(
                        s3Place,
                        GetString(configuration, "S3_CDN_Bucket", validate: true),
                        GetString(configuration, "S3_CDN_Url", validate: true),
                        $"files/{installID}/xmlInvoice/byOrderySave"
                        );

                // Any S3Places value without a case here, such as an integer cast to the enum,
                // throws instead of returning a config.
                default: 
                    throw new InvalidOperationException("Invalid S3Place");
            }
        }
    }
}
