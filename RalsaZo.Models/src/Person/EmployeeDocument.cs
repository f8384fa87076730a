/*
 * Links an employee to a document of a given type, with the document's text, its URL, an optional
 * uploaded file and the loaded type.
 */
namespace RalsaZo.Models.Person
{
    public class EmployeeDocument
    {
        public int EmployeeDocumentID { get; set; }
        public int EmployeeID { get; set; }
        public int DocumentTypeID { get; set; }
        public string Document { get; set; }
        public string DocumentUrl { get; set; }

        public DocumentFile DocumentFile { get; set; }
        public DocumentType DocumentType { get; set; }
    }
}
