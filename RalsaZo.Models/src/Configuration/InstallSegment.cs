/*
 * Describes a segment and its code entries; each InstallCnae can point back to its segment.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class InstallSegment
    {
        public int SegmentID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public List<InstallCnae> InstallCnaeList { get; set; }
    }
}
