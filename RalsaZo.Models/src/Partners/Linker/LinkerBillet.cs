/*
 * Holds a Linker billet: the cnpj and cpf identifiers, description and notification method, and
 * the slip, fine, interest and discount terms as InformationBillet values. It also holds the payer
 * and the bank, bar code, document, number, URL and barcode image strings, as plain properties
 * with no logic.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerBillet
    {
        public string cnpj { get; set; }
        public string cpf { get; set; }
        public string billetDescription { get; set; }
        public int notificationMethod { get; set; }
        public InformationBillet paymentSlip { get; set; }
        public InformationBillet fine { get; set; }
        public InformationBillet interest { get; set; }
        public InformationBillet discount { get; set; }
        public Payer payer { get; set; }
        public string official_name { get; set; }
        public string bank { get; set; }
        public string bar_code { get; set; }
        public string id_document { get; set; }
        public string linker_number { get; set; }
        public string url { get; set; }
        public string barcodeImage { get; set; }
    }
}
