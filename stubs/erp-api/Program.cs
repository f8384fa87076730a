// Stand-in for the ERP cloud API that CyraRel calls (UtilsApiErp): keeps desktop logs and error reports in a folder, serves the server config.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace ErpApiStub
{
    public static class Program
    {
        /// <summary>
        /// ErpApiStub.exe [port] [data folder]: serves http://localhost:port/CyraRel/... until stopped
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9080;
            string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            using (var server = new ErpApiServer(port, dataFolder))
            {
                server.Start();
                Console.WriteLine($"ERP API stand-in on {server.Url} (data: {dataFolder})");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }

    public class ErpApiServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;

        public string Url { get; }

        public ErpApiServer(int port, string dataFolder)
        {
            this.dataFolder = dataFolder;
            Url = $"http://localhost:{port}/";
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            JObject response;
            try
            {
                response = Handle(context.Request);
            }
            catch (Exception ex)
            {
                response = new JObject { ["success"] = false, ["errorMessage"] = ex.Message };
            }

            var body = Encoding.UTF8.GetBytes(response.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private JObject Handle(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant())
            {
                case "/cyrarel/getserverconfig":
                    {
                        var item = ReadJsonBody(request)["Item"];
                        var configFile = Path.Combine(dataFolder, "server-config.json");
                        var config = File.Exists(configFile) ? JObject.Parse(File.ReadAllText(configFile)) : new JObject();
                        return new JObject { ["success"] = item != null, ["errorMessage"] = item == null ? "Item not informed" : null, ["Item"] = config };
                    }
                case "/cyrarel/savedesktoplog":
                    {
                        var item = ReadJsonBody(request)["Item"] as JObject;
                        if (item == null || item["DesktopLog"] == null || item["DesktopLog"].Type == JTokenType.Null)
                            return new JObject { ["success"] = false, ["errorMessage"] = "DesktopLog not informed" };

                        File.AppendAllText(Path.Combine(dataFolder, "desktop-log.jsonl"), item.ToString(Formatting.None) + "\n");
                        return new JObject { ["success"] = true };
                    }
                case "/cyrarel/errorreport":
                    {
                        var reportJson = HttpUtility.UrlDecode(request.QueryString["request"] ?? string.Empty);
                        var report = JObject.Parse(reportJson);
                        if (report["Item"] == null || report["Item"].Type == JTokenType.Null)
                            return new JObject { ["success"] = false, ["errorMessage"] = "Item not informed" };

                        var reportFolder = Path.Combine(dataFolder, "error-reports", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                        Directory.CreateDirectory(reportFolder);
                        File.WriteAllText(Path.Combine(reportFolder, "report.json"), report.ToString());
                        using (var file = File.Create(Path.Combine(reportFolder, "attachment")))
                            request.InputStream.CopyTo(file);
                        return new JObject { ["success"] = true };
                    }
                default:
                    return new JObject { ["success"] = false, ["errorMessage"] = $"Unknown route {request.Url.AbsolutePath}" };
            }
        }

        private static JObject ReadJsonBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
