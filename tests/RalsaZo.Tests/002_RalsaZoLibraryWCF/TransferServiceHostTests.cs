using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using RalsaZo.Library.WCF;
using Xunit;

namespace RalsaZo.Tests.LibraryWCF
{
    [ServiceContract]
    public interface IEcho
    {
        [OperationContract, WebInvoke(Method = "*")]
        string Echo(string text);
    }

    public class Echo : IEcho
    {
        string IEcho.Echo(string text) => text;
    }

    public class TransferServiceHostTests
    {
        [Fact]
        public void ServesTheContractUnderItsFolderInJson()
        {
            var host = new TransferServiceHost("localhost", 19002, false, "Message");
            host.Start(typeof(Echo), typeof(IEcho));
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    Assert.Equal("\"hello\"", client.UploadString(host.Url + "/Echo", "\"hello\""));
                }
            }
            finally { host.Stop(); }
        }
    }
}
