/*
 * OFX file data whose [Key] is the Source enum rather than an id. It carries bank, agency and
 * account, start and end dates kept as strings, and two entry lists, with Entries marked virtual.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class OfxFile
    {
        [Key]
        public FinancialDataSourceEnum Source { get; set; }
        public int Bank { get; set; }
        public string Agency { get; set; }
        public string Account { get; set; }
        public int AccountID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public virtual List<OfxFileEntry> Entries { get; set; }
        public List<ReceivableReconciliationEntry> ReceivableEntries { get; set; }
    }
}
