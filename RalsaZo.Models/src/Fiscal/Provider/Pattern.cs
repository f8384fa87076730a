/*
 * Describes how messages for a provider are built and read: envelope, node names, namespaces,
 * signing, content type, header, encoding and hash options, and response mapping.
 */
namespace RalsaZo.Models.Fiscal.Provider
{
    public class Pattern
    {
        public string envelope { get; set; }

        public string nodeNameOut { get; set; }

        public string nodeNameOutError { get; set; }

        public string method { get; set; }

        public string urlTargetNameSpace { get; set; }

        public string urlDefaultNameSpace { get; set; }

        /// <summary>
        /// Signing uses a method name, node names, a prefix, a cancel node and an attribute, all
        /// held as strings.
        /// </summary>
        public string signMethod { get; set; }

        public string nodeNameSign { get; set; }

        public string outerNodeNameSign { get; set; }

        public string nodeNameOutReturn { get; set; }

        public string signNamespacePrefix { get; set; }

        public string nodeCancelSign { get; set; }

        public string attributeSign { get; set; }

        public string contentType { get; set; }

        public string header { get; set; }

        /// <summary>
        /// The bool options read false when unset, since none are nullable.
        /// </summary>
        public bool isEncoding { get; set; }

        public bool includeXmlDeclaration { get; set; }

        public bool nsKeepDuplicate { get; set; }

        public bool responseIsEncoded { get; set; }

        /// <summary>
        /// Names the node holding the encoded result; responseIsEncoded is its matching flag.
        /// </summary>
        public string nodeResultEncoded { get; set; }

        public string hashType { get; set; }

        public bool removeLineBreaks { get; set; }

        public bool getHashFromBody { get; set; }

        public string nodeNameHash { get; set; }

        public string enviromentToken { get; set; }

        /// <summary>
        /// Nested Response object; it stays null until assigned.
        /// </summary>
        public Response response { get; set; }
    }
}
