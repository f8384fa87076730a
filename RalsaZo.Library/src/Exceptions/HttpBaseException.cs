/*
 * Exceptions that carry an HTTP status code along with the server's response. Each subclass fixes
 * one status, so callers can catch one specific status, or the base type for any of them.
 */
using System;
using System.Net;

namespace RalsaZo.Library.Exceptions
{
    /// <summary>
    /// An HTTP call answered with a status other than OK; Response holds what the server sent.
    /// </summary>
    public class HttpBaseException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }
        /// <summary>
        /// Kept as the object passed in, so its type depends on the thrower. Both properties are
        /// set only by the constructor.
        /// </summary>
        public object Response { get; private set; }

        public HttpBaseException(HttpStatusCode statusCode, string message, object response)
            : base(message)
        {
            this.StatusCode = statusCode;
            this.Response = response;
        }
    }

    /// <summary>
    /// Status 404 is fixed here; the caller supplies only the message and the response.
    /// </summary>
    public class HttpNotFoundException : HttpBaseException
    {
        public HttpNotFoundException(string message, object response) : base(HttpStatusCode.NotFound, message, response) { }
    }

    public class HttpBadRequestException : HttpBaseException
    {
        public HttpBadRequestException(string message, object response) : base(HttpStatusCode.BadRequest, message, response) { }
    }

    public class HttpUnauthorizedException : HttpBaseException
    {
        public HttpUnauthorizedException(string message, object response) : base(HttpStatusCode.Unauthorized, message, response) { }
    }

    public class HttpForbiddenException : HttpBaseException
    {
        public HttpForbiddenException(string message, object response) : base(HttpStatusCode.Forbidden, message, response) { }
    }
}
