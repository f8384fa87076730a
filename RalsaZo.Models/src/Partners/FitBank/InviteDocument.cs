/*
 * Carries one file as Base64 text with its name and extension, plus a DocumentTypeEnum value
 * saying which document it is.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class InviteDocument
    {
        public string FileName { get; set; }
        public string Base64Document { get; set; }
        public string FileExtension { get; set; }
        public DocumentTypeEnum DocumentType { get; set; }
    }
}
