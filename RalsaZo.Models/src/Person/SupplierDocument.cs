/*
 * Links a supplier to a typed document, with the document's text, its URL, an optional Base64 file
 * and the loaded DocumentType.
 */
namespace RalsaZo.Models.Person
{
    public class SupplierDocument
    {
        public int SupplierDocumentID { get; set; }
        public int SupplierID { get; set; }
        public int DocumentTypeID { get; set; }
        public string Document { get; set; }
        public string DocumentUrl { get; set; }

        public DocumentFile DocumentFile { get; set; }
        public DocumentType DocumentType { get; set; }
    }
}
