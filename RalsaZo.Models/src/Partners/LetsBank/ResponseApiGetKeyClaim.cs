/*
 * Describes a key claim by its claimId, claimsType, keyId and keyText, and reuses Pixkeytype,
 * which Pixkey also references for its key type.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class PixKeyClaim
    {
        public int claimId { get; set; }
        public string claimsType { get; set; }
        public int keyId { get; set; }
        public string keyText { get; set; }
        public Pixkeytype keyType { get; set; }
    }

    public class Pixkeytype
    {
        public string description { get; set; }
        public int id { get; set; }
        public string name { get; set; }
    }
}
