/*
 * Plain data record for one NCM tax entry: numeric ID, int code, exception, tax value, name and
 * description.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class TaxNCM
    {
        public long ID { get; set; }

        public int Code { get; set; }

        public double TaxValue { get; set; }

        public int Exception { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public DateTime LastChange { get; set; }
    }
}
