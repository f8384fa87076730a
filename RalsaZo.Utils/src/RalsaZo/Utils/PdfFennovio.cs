using System.Net.Http;

namespace RalsaZo.Utils
{
    public class PdfFennovio
    {
        /// <summary>
        /// Runs once per type, so the image decoder is set before any PdfFennovio is used.
        /// </summary>
        static PdfFennovio()
        {
            PdfSharpCoreImageSourceFix.Install();
        }

        private readonly AwsFennovio awsFennovio;
        private readonly HttpClient httpClient;

        public PdfFennovio(AwsFennovio awsFennovio, HttpClient httpClient)
        {
            this.awsFennovio = awsFennovio;
            this.httpClient = httpClient;
        }
    }
}
