/*
 * Request holding one cutoff, update_since; a default instance carries DateTime.MinValue.
 */
using System;

namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class PriceUpdateRequest
    {
        public DateTime update_since { get; set; }
    }
}
