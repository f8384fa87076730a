/*
 * Moves document files between callers and the Files area of the S3 store through AmazonHelper,
 * scoped to installAttributes.ClientId.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Linq;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// DocumentFile Business
    /// </summary>
    public class DocumentFileBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DocumentFileBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to upload document
        /// </summary>
        /// <param name="document">DocumentFile object</param>
        /// <returns>DocumentFile URL</returns>
        public string UploadDocument(DocumentFile document)
        {
            // FileBase64 must be valid Base64 or Convert.FromBase64String throws a
            // FormatException; FileName is used as the object path, and the returned URL is what
            // DownloadDocument later receives.
            byte[] bytes = Convert.FromBase64String(document.FileBase64);
            return RalsaZo.Utils.AmazonHelper.UploadByteArray(RalsaZo.Utils.AmazonHelper.S3Places.Files, installAttributes.ClientId, document.FileName, bytes, null);
        }

        /// <summary>
        /// Method used to download document
        /// </summary>
        /// <returns>DocumentFile binary</returns>
        public byte[] DownloadDocument(string url)
        {
           // Keeps only the last three '/'-separated URL segments in their original order:
           // "x/employee/42/rg.pdf" becomes "employee/42/rg.pdf"; with fewer than three segments
           // the indexing throws IndexOutOfRangeException.
           var path = Enumerable.Reverse(url.Split('/')).ToArray();
           return AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.Files, installAttributes.ClientId, path[2] + "/" + path[1] + "/" +path[0], null);
        }
    }
}
