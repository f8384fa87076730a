/*
 * Mirrors a downloaded PDF resource: a description, a file name, open and readable flags, and
 * nested file, URI and URL objects whose fields hold path, host, port, query and space details.
 * The input stream and several file links are typed object, so they bind to whatever value arrives
 * and must be cast before use. Inside this namespace, the names File, Uri and Url refer to these
 * classes ahead of any framework types with the same names.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    /// <summary>
    /// Class to map the responses from the LB API given the requests made at the module
    /// </summary>
    public class DownloadPdf
    {
        public string description { get; set; }
        public File file { get; set; }
        public string fileName { get; set; }
        public object inputStream { get; set; }
        public bool open { get; set; }
        public bool readable { get; set; }
        public Uri uri { get; set; }
        public Url url { get; set; }
    }

    public class File
    {
        public bool absolute { get; set; }
        public object absoluteFile { get; set; }
        public string absolutePath { get; set; }
        public object canonicalFile { get; set; }
        public string canonicalPath { get; set; }
        public bool directory { get; set; }
        public bool file { get; set; }
        /// <summary>
        /// Space figures are long, so values beyond the int range still fit.
        /// </summary>
        public long freeSpace { get; set; }
        public bool hidden { get; set; }
        public string name { get; set; }
        public string parent { get; set; }
        public object parentFile { get; set; }
        public string path { get; set; }
        public long totalSpace { get; set; }
        public long usableSpace { get; set; }
    }

    public class Uri
    {
        public bool absolute { get; set; }
        public string authority { get; set; }
        public string fragment { get; set; }
        public string host { get; set; }
        public bool opaque { get; set; }
        public string path { get; set; }
        /// <summary>
        /// An int, so a port that is missing binds to 0.
        /// </summary>
        public int port { get; set; }
        public string query { get; set; }
        public string rawAuthority { get; set; }
        public string rawFragment { get; set; }
        public string rawPath { get; set; }
        public string rawQuery { get; set; }
        public string rawSchemeSpecificPart { get; set; }
        public string rawUserInfo { get; set; }
        public string scheme { get; set; }
        public string schemeSpecificPart { get; set; }
        public string userInfo { get; set; }
    }

    public class Url
    {
        public string authority { get; set; }
        public object content { get; set; }
        public int defaultPort { get; set; }
        public string file { get; set; }
        public string host { get; set; }
        public string path { get; set; }
        public int port { get; set; }
        public string protocol { get; set; }
        public string query { get; set; }
        public string refe { get; set; }
        public string userInfo { get; set; }
    }
}
