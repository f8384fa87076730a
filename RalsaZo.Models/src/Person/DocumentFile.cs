/*
 * Carries an uploaded file as Base64 text, together with its name and extension.
 */
namespace RalsaZo.Models.Person
{
    public class DocumentFile
    {
        public string FileBase64 { get; set; }
        public string FileName { get; set; }
        public string FileExtention { get; set; }
    }
}
