using System.IO;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Models.Application
{
    /// <summary>
    /// Classe para gerar tratar SignedXml e escrever o resultado em UTF8
    /// </summary>
    internal class UTF8StringWriter : StringWriter
    {
        /// <summary>
        /// Sobreposição para forçar o Encoding para UTF-8
        /// </summary>
        public override Encoding Encoding
        {
            // StringWriter reports UTF-16 by default; overriding Encoding makes XmlWriter declare
            // UTF-8 in the output.
            get { return Encoding.UTF8; }
        }
    }
}
