/*
 * Tests the authorization web API client against a local HttpListener, checking which path each
 * call reaches and how each HTTP status comes back to the caller. Serve handles only the
 * listener's next request, so each test starts it before the client call it must answer, and reads
 * the task's result to get the path that was requested.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using RalsaZo.Authorization.WebApi.WebApiClient;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Domain;
using RalsaZo.Library.Exceptions;
using Xunit;

namespace RalsaZo.Tests.AuthorizationClient
{
    public class ClientTests
    {
        // Answers one request with the given status and body, and hands back the request's path.
        internal static Task<string> Serve(HttpListener listener, int status, string body)
        {
            // GetContext blocks until a request arrives, so it runs on a pool thread while the
            // test makes the call; one request is handled per Serve call.
            return Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Response.StatusCode = status;
                // A body starting with "<" is sent as HTML, which lets the 502 case imitate a
                // gateway error page.
                context.Response.ContentType = body.StartsWith("<") ? "text/html" : "application/json";
                byte[] data = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
                return context.Request.Url.AbsolutePath;
            });
        }

        [Fact]
        public void StatusesMapToNullDataOrTypedExceptions()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:19017/");
            listener.Start();
            try
            {
                var client = new Client(new Uri("http://127.0.0.1:19017/"));
                int executed = 0;
                // The handler counts every finished request, including the ones that end in null
                // or in an exception.
                client.RequestExecuted += (u, r, req, resp, s, ms) => executed++;

                var served = Serve(listener, 200, "{\"Message\":\"ok\"}");
                Assert.Equal("ok", client.DomainListByEmail(new ListByEmailRequest { Email = "a@b.c" }).Message);
                Assert.Equal("/domain/list-by-email", served.Result);

                // The returned tasks are not kept; each still answers exactly the next request, in
                // the order they were started.
                Serve(listener, 404, "{\"Message\":\"none\"}");
                Assert.Null(client.DomainListByEmail(new ListByEmailRequest()));

                Serve(listener, 400, "{\"Message\":\"bad e-mail\"}");
                Assert.Equal("bad e-mail", Assert.Throws<HttpBadRequestException>(() => client.DomainListByEmail(new ListByEmailRequest())).Message);

                // The expected message combines the status number with the heading text of the
                // mixed-case HTML body, since there is no JSON Message to read.
                Serve(listener, 502, "<html><BODY><h1>Bad Gateway</h1></body></html>");
                var error = Assert.Throws<HttpBaseException>(() => client.DomainListByEmail(new ListByEmailRequest()));
                Assert.Equal(HttpStatusCode.BadGateway, error.StatusCode);
                Assert.Equal("Erro HttpStatus: 502, Html: Bad Gateway", error.Message);
                Assert.Equal(4, executed);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void PartnerSignInPostsToThePartnerPath()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:19018/");
            listener.Start();
            try
            {
                var client = new Client(new Uri("http://127.0.0.1:19018/"));
                var served = Serve(listener, 200, "{\"Message\":\"ok\",\"Token\":\"t1\"}");

                Assert.Equal("t1", client.PartnersSignIn("acme", new SignInRequest { SourceID = 3, ExternalCode = "x" }).Token);
                // The partner name given as the first argument becomes a path segment.
                Assert.Equal("/partners/acme/signIn", served.Result);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
