/*
 * Replaces the web behavior's request and reply formatters with JsonMessageFormatter and keeps the
 * rest of WebHttpBehavior.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace RalsaZo.Library.WCF
{
    /// <summary>
    /// The web behavior whose request and reply formatters are JsonMessageFormatter
    /// </summary>
    internal class JsonWebHttpBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            // Each operation gets its own formatter holding its description, which gives the
            // request parser the body's parameter type.
            return new JsonMessageFormatter(operationDescription);
        }

        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new JsonMessageFormatter(operationDescription);
        }
    }
}
