/*
 * Supplies a message body made from a byte array and written as base64 text inside a single Binary
 * element.
 */
using System.ServiceModel.Channels;
using System.Xml;

namespace RalsaZo.Library.WCF
{
    internal class RawBodyWriter : BodyWriter
    {
        private byte[] content;

        /// <summary>
        /// Passing true marks the body as buffered. The array is kept by reference.
        /// </summary>
        public RawBodyWriter(byte[] content)
            : base(true)
        {
            this.content = content;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            writer.WriteStartElement("Binary");
            writer.WriteBase64(content, 0, content.Length);
            writer.WriteEndElement();
        }
    }
}
