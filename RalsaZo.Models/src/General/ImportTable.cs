/*
 * Names a table and lists its changes as plain strings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.General
{
    public class ImportTable
    {
        public string Name { get; set; }
        public List<string> Changes { get; set; }
    }
}
