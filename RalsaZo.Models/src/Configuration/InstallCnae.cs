/*
 * Describes one code with its description, a main flag and its owning segment.
 */
namespace RalsaZo.Models.Configuration
{
    public class InstallCnae
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsMain { get; set; }
        public InstallSegment InstallSegment { get; set; }
    }
}
