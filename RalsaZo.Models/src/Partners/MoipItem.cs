/*
 * Turns one billet into a single order line with quantity 1.
 */
using System;

using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners
{
    public class MoipItem
    {
        public string Product { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }
        public MoipItem(RalsaZo.Models.Financial.Billet billet) {                        
            Product = billet.Description;
            Quantity = 1;
            // Price is in hundredths: the value rounded to two places, times 100, then cast to
            // int; e.g. 12.5 becomes 1250.
            Price = (int)(Math.Round(billet.Value, 2 ) * 100);
        }        
    }
}
