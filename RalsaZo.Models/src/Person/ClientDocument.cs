/*
 * Links a client to one document of a given type, with the document text, its URL, and optional
 * file and type objects.
 */
namespace RalsaZo.Models.Person
{
    public class ClientDocument
    {
        public int ClientDocumentID { get; set; }
        public int ClientID { get; set; }
        public int DocumentTypeID { get; set; }
        public string Document { get; set; }
        public string DocumentUrl { get; set; }

        public DocumentFile DocumentFile { get; set; }
        public DocumentType DocumentType { get; set; }
    }
}
