/*
 * Pairs a key string with its type; an unset PixKeyType holds the enum's zero value.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class PixKeyData
    {
        public string PixKey { get; set; }
        public PixKeyTypeEnum PixKeyType { get; set; }
    }
}
