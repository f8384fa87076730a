using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;

namespace RalsaZo.Library.WCF
{
    /// <summary>
    /// Reads each request body and writes each reply as JSON with Serializer (a Stream reply is sent as it is), with the CORS headers
    /// </summary>
    internal class JsonMessageFormatter : IDispatchMessageFormatter
    {
        // Mono's web encoder reads and writes a raw body only as its own RawMessage (over a Stream); .NET Framework as a <Binary> element
        private static readonly Type monoRawMessage = typeof(WebHttpBehavior).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage");

        private OperationDescription operation;

        public JsonMessageFormatter(OperationDescription operation)
        {
            this.operation = operation;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            AcceptNextRequest();
            if (parameters.Length == 0 || message.IsEmpty)
                return;

            Stream body;
            if (message.GetType() == monoRawMessage)
                body = (Stream)monoRawMessage.GetProperty("Stream").GetValue(message);
            else
                using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
                    body = new MemoryStream(reader.ReadElementContentAsBase64());

            // a body that can't be read reaches the job as no request: a fault would end the program under Mono
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StreamReader(body)))
                    parameters[0] = new Serializer().Deserialize(reader, operation.Messages[0].Body.Parts[0].Type);
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException)
            {
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;
            byte[] body;
            if (result is Stream)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    ((Stream)result).CopyTo(stream);
                    body = stream.ToArray();
                }
            }
            else
            {
                StringWriter writer = new StringWriter();
                new Serializer().Serialize(writer, result);
                body = Encoding.UTF8.GetBytes(writer.ToString());
                response.ContentType = "application/json; charset=utf-8";
            }
            response.Headers["Access-Control-Allow-Origin"] = "*";
            response.Headers["Access-Control-Allow-Methods"] = "GET, POST, OPTIONS";
            response.Headers["Access-Control-Allow-Headers"] = "Content-Type";

            Message reply = monoRawMessage != null
                ? (Message)Activator.CreateInstance(monoRawMessage, new MemoryStream(body))
                : Message.CreateMessage(messageVersion, null, new RawBodyWriter(body));
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));

            // Mono hands WebOperationContext's status and headers to the reply only in its own formatter
            HttpResponseMessageProperty property = new HttpResponseMessageProperty();
            property.Headers.Add(response.Headers);
            property.Headers[HttpResponseHeader.ContentType] = response.ContentType;
            if (response.StatusCode != 0)
                property.StatusCode = response.StatusCode;
            reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            return reply;
        }

        /// <summary>
        /// Mono's HttpChannelListener accepts the next request only when the current one's reply channel closes: its handle is
        /// released as a request arrives, so that a job waiting on a dialog holds up no other call (.NET Framework has no such field)
        /// </summary>
        private static void AcceptNextRequest()
        {
            IChannelListener listener = OperationContext.Current.EndpointDispatcher.ChannelDispatcher.Listener;
            FieldInfo field = listener.GetType().GetField("accept_channel_handle", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
                ((ManualResetEvent)field.GetValue(listener)).Set();
        }
    }
}
