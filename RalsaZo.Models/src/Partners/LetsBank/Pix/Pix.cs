/*
 * Plain property bags for Pix request bodies: creating a key, acting on an existing key by its id,
 * and issuing a dynamic QR code charge. Constructors fill defaults so callers set only what
 * differs.
 */
using RalsaZo.Models.Partners.LetsBank.Pix;

namespace RalsaZo.Models.Partners.LetsBank.Pix
{
    public class PixKeyCreateRequest
    {
        public string authenticityToken { get; set; }
        public Pixkeytype pixKeyType { get; set; }
        public string textPixKey { get; set; }

        public PixKeyCreateRequest()
        {
            // Each new instance starts with key type id 4 named EVP; to use another type, replace
            // the whole object rather than just the id.
            pixKeyType = new Pixkeytype
            {
                id = 4,
                name = "EVP",
                description = "Chave aleatória"
            };
        }
    }

    public class PixKeyRequest
    {
        public string claimsType { get; set; }
        public int keyId { get; set; }

        /// <summary>
        /// claimsType falls back to OWNERSHIP when omitted.
        /// </summary>
        public PixKeyRequest(int keyId, string claimsType = "OWNERSHIP")
        {
            this.keyId = keyId;
            this.claimsType = claimsType;
        }
    }

    public class PixDynamicQRCodeRequest
    {
        public string additionalInformations { get; set; }
        public Debtorinformation debtorInformation { get; set; }
        public Discount discount { get; set; }
        public decimal documentValue { get; set; }
        public string dueDate { get; set; }
        public string expirationDate { get; set; }
        public Fine fine { get; set; }
        public Interest interest { get; set; }
        public bool isAllowsValueChange { get; set; }
        public string payerRequest { get; set; }
        public Pixkey pixKey { get; set; }
        public Rebate rebate { get; set; }

        public PixDynamicQRCodeRequest()
        {
            // Matches the bool default, so the value stays unchangeable unless a caller sets it
            // true.
            isAllowsValueChange = false;
        }
    }
}
