/*
 * Billet search filters whose status text and status enum are kept in step.
 */
using RalsaZo.Models.Partners.Linker.Enums;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerBilletSearch
    {
        private string _billetStatus;
        private BilletStatusEnum _billetStatusEnum;

        public string cnpj { get; set; }
        public string cpf { get; set; }
        public string billetId { get; set; }
        public string status
        {
            get { return _billetStatus; }
            set
            {
                _billetStatus = value;
                // Parses on every set, so "PAID" sets PAID and "paid" sets UNKNOWN.
                _billetStatusEnum =  _billetStatusEnum.FromString(value);
            }
        }

        [JsonIgnore]
        public BilletStatusEnum BilletStatusEnum 
        {
             // Re-parses the stored text on each read. Setting PAID stores "PAID", which parses
             // back to PAID. JsonIgnore leaves only status in the JSON.
             get { return _billetStatusEnum.FromString(_billetStatus); }
             set { _billetStatus = value.ToString(); _billetStatusEnum = value; }
        }
    }
}
