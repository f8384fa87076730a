/*
 * Request to change a billet, naming it by document number and tax number and listing the changes.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletChangeRequest : BaseApiRequest
    {        
        public string DocumentNumber { get; set; }
        public string TaxNumber { get; set; }
        public List<BilletChange> Changes { get; set; }        
    }
}
