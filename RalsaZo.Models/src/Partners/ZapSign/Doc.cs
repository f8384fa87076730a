/*
 * Document record: token, status, external id, folder path, creation time and signer list.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class Doc
    {
        public string token { get; set; }
        public string status { get; set; }
        public string external_id { get; set; }
        public string folder_path { get; set; }
        /// <summary>
        /// Non-nullable, so unset means DateTime.MinValue.
        /// </summary>
        public DateTime created_at { get; set; }
        public List<Signer> signers { get; set; }
    }
}
