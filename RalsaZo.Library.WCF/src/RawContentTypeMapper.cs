using System.ServiceModel.Channels;

namespace RalsaZo.Library.WCF
{
    /// <summary>
    /// Hands every request body over as raw bytes, whatever its content type (JsonMessageFormatter reads it)
    /// </summary>
    internal class RawContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return WebContentFormat.Raw;
        }
    }
}
