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
        [OperationContract, WebGet(UriTemplate = "Echo?text={text}")]
        string Echo(string text);
    }

    public class Echo : IEcho
    {
        string IEcho.Echo(string text) => text;
    }

    public class TransferServiceHostTests
    {
        [Fact]
        public void ServesTheContractUnderItsFolder()
        {
            var host = new TransferServiceHost("localhost", 19002, false, "Message");
            host.Start(typeof(Echo), typeof(IEcho));
            try
            {
                using (var client = new WebClient())
                    Assert.Contains("hello", client.DownloadString(host.Url + "/Echo?text=hello"));
            }
            finally { host.Stop(); }
        }
    }
}
