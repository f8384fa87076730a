/*
 * Reports whether a record has dependencies, with a message and a list of items giving each
 * dependent record's type and reference.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.General
{
    public class RecordDependency
    {
        public bool HasDependencies { get; set; }
        public string Message { get; set; }
        public List<RecordDependencyItem> ListDependencies { get; set; }
    }

    public class RecordDependencyItem
    {
        public string RecordType { get; set; }
        public string RecordReference { get; set; }
    }
}
