/*
 * Ties one Pix key value and its key type to a person by PersonID.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Person
{
    public class PersonPixKey
    {
        public int PersonPixKeyID { get; set; } 
        public string PixKeyValue { get; set; }
        public int PersonID { get; set; } 
        public PixKeyTypeEnum PixKeyType { get; set; }
    }
}
