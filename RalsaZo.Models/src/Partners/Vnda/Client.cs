/*
 * Mirrors a store client record from the partner's client endpoint; it has no behaviour and only
 * carries values.
 */
using System;

namespace RalsaZo.Models.Partners.Vnda
{
    /// <summary>
    /// https://docs.vnda.com.br/reference/post_api-v2-clients-1
    /// </summary>
    public class Client
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        /// <summary>
        /// Fields typed as object, like this one and cpf, accept any runtime value, so readers must
        /// check the actual type before using them.
        /// </summary>
        public object birthdate { get; set; }
        public string gender { get; set; }
        public string tags { get; set; }
        public int id { get; set; }
        public object cpf { get; set; }
        public string password_hash { get; set; }
        public string password_salt { get; set; }
        /// <summary>
        /// Non-nullable DateTime: if never assigned it stays at DateTime.MinValue, which looks like
        /// a real date unless it is checked for.
        /// </summary>
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public object shop_id { get; set; }
        public object access_token { get; set; }
        public object facebook_uid { get; set; }
        public bool terms { get; set; }
        public object slug { get; set; }
        public object affiliate_tag { get; set; }
        public bool affiliate { get; set; }
        public string auth_token { get; set; }
        public object picture_uid { get; set; }
        public object picture_name { get; set; }
        public string email_access_token { get; set; }
        public object welcome_email_sent_at { get; set; }
        public string[] lists { get; set; }
        public bool renew_password { get; set; }
    }
}
