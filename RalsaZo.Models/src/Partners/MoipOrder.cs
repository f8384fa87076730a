/*
 * Builds an order from one billet: OwnId from BilletID, a default BRL amount with zero shipping, a
 * single MoipItem and a MoipCustomer, all derived from that same billet.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners
{
    public class MoipOrder
    {
        public string OwnId { get; set; }       
        public MoipAmount Amount { get; set; }
        public List<MoipItem> Items { get; set; }
        public MoipCustomer Customer { get; set; }

        public MoipOrder(RalsaZo.Models.Financial.Billet billet) {
            OwnId = billet.BilletID.ToString();
            Amount = new MoipAmount();
            Items = new List<MoipItem>();
            Items.Add(new MoipItem(billet));
            Customer = new MoipCustomer(billet);
        }
    }
}
