/*
 * Shared fields that each request model inherits: the installation id, its two domains and an
 * authorization value. DatabaseConfig also uses installId to choose the local database folder.
 */
namespace CyraRel.Models
{
    public class BaseRequest
    {
        public int installId { get; set; }

        public string installationDomain { get; set; }

        public string fullInstallationDomain { get; set; }

        public string authorization { get; set; }
    }
}
