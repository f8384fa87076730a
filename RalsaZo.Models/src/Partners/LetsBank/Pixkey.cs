/*
 * Holds a key's id, keyText and status, plus a nested Pixkeytype of the kind PixKeyClaim also
 * uses.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Pixkey
    {
        public int id { get; set; }
        public string keyText { get; set; }
        public Pixkeytype pixKeyType { get; set; }
        public string statusKeyPix { get; set; }
    }
}
