/*
 * Holds a bank's identifier, code and description as strings, set either by the three-argument
 * constructor or by the parameterless one plus the setters.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class Bank
    {
        public Bank()
        {

        }

        public Bank(string bankID, string code, string desc)
        {
            this.BankID = bankID;
            this.Code = code;
            this.Description = desc;
        }
        public virtual string BankID { get; set; }
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
    }
}
