/*
 * A downloaded boleto file as raw bytes, with its content type and file name.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoDownloadFileResponse
    {
        public byte[] FileContent { get; set; }
        public string ContentType { get; set; }
        public string FileName { get; set; }
    }
}
