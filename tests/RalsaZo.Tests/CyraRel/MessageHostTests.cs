/*
 * Starts the desktop host once per test collection, on its own STA thread with a message loop,
 * listening on a fixed port. Every host test sends its requests through the HttpWebRequest helper
 * in this file. The fixture starts on the first MainForm read and waits until GET /Message/Test
 * answers 200. On disposal it restores the saved port and ends the message loop. Tests that open
 * dialogs run the call on a pool thread while the test thread finds the form and presses its
 * accept button, because the job answers only after the dialog is dealt with.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyraRel;
using Xunit;

namespace RalsaZo.Tests.CyraRel
{
    /// <summary>
    /// The program as Program.Main starts it: MainForm in the tray hosting CyraRel.Service.Message on the service port
    /// </summary>
    public class CyraRelHostFixture : IDisposable
    {
        /// <summary>
        /// Fixed port shared by Call and the host. It is written to ServicePort before MainForm is
        /// built.
        /// </summary>
        public const int Port = 19202;
        private MainForm mainForm;
        /// <summary>
        /// The ServicePort value found before the host starts, put back by Dispose.
        /// </summary>
        private int savedPort;

        public MainForm MainForm
        {
            get
            {
                // Starting on the first read means the window opens only once a test actually uses
                // the host.
                if (mainForm == null)
                    Start();
                return mainForm;
            }
        }

        private void Start()
        {
            // The port is swapped before MainForm is created, so the service listens where Call
            // sends.
            savedPort = UtilsConfiguration.ServicePort;
            UtilsConfiguration.ServicePort = Port;
            var started = new ManualResetEventSlim();
            // MainForm is created on the new thread so it belongs to that thread's message loop.
            // started is set before Application.Run, so Wait returns as soon as the form object
            // exists, not once it is shown.
            var thread = new Thread(() => { mainForm = new MainForm(false, false); started.Set(); Application.Run(mainForm); }) { IsBackground = true };
            // WinForms needs the UI thread to run in a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.Wait();
            // Polls up to 100 times at 100 ms (about 10 s) until Test answers 200. Call reports
            // status 0 while nothing listens, so the loop keeps waiting. If the host never
            // answers, Start returns anyway and the tests fail at their first call.
            for (int i = 0; i < 100 && MessageHostTests.Call("GET", "Test", null).Item1 != HttpStatusCode.OK; i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            // There is nothing to undo when no test started the host.
            if (mainForm == null)
                return;
            UtilsConfiguration.ServicePort = savedPort;
            // ExitThread has to run on the form's own thread, so it is invoked there. It ends that
            // thread's message loop.
            mainForm.Invoke(new Action(Application.ExitThread));
        }
    }

    [CollectionDefinition("CyraRel host")]
    public class CyraRelHostCollection : ICollectionFixture<CyraRelHostFixture> { }

    [Collection("CyraRel host")]
    public class MessageHostTests
    {
        /// <summary>
        /// JSON members without braces; each test wraps them in { }.
        /// </summary>
        const string Install = "\"installId\":4242,\"installationDomain\":\"loja\",\"fullInstallationDomain\":\"loja.example\"";
        readonly CyraRelHostFixture host;

        public MessageHostTests(CyraRelHostFixture host) { this.host = host; }

        MainForm Started => host.MainForm;

        /// <summary>
        /// Returns status, body and headers. An HTTP error status still yields its body and
        /// headers. A transport failure or the 20 s timeout yields status 0, an empty body and an
        /// empty header collection.
        /// </summary>
        public static Tuple<HttpStatusCode, string, WebHeaderCollection> Call(string method, string job, string json)
        {
            var request = (HttpWebRequest)WebRequest.Create($"http://localhost:{CyraRelHostFixture.Port}/Message/{job}");
            request.Method = method;
            request.Timeout = 20000;
            if (json != null)
            {
                request.ContentType = "application/json";
                var body = Encoding.UTF8.GetBytes(json);
                // The body is written before GetResponse sends the request. When json is null, as
                // for GET, no body or content type is sent.
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return Tuple.Create(response.StatusCode, reader.ReadToEnd(), response.Headers);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse error)
            {
                using (var reader = new StreamReader(error.GetResponseStream()))
                    return Tuple.Create(error.StatusCode, reader.ReadToEnd(), error.Headers);
            }
            catch (WebException) { return Tuple.Create((HttpStatusCode)0, string.Empty, new WebHeaderCollection()); }
        }

        /// <summary>
        /// Calls a job that opens a dialog, runs whileOpen, presses the dialog's OK button and returns the job's answer
        /// </summary>
        static string CallConfirmingDialog<TForm>(string job, string json, Action whileOpen = null) where TForm : Form
        {
            // The call runs in the background because the job blocks until the dialog is accepted.
            var call = Task.Run(() => Call("POST", job, json).Item2);
            TForm form = null;
            // Polls at 100 ms, at most 100 times (about 10 s), for the first open form of type
            // TForm.
            for (int i = 0; i < 100 && (form = Application.OpenForms.OfType<TForm>().FirstOrDefault()) == null; i++)
                Thread.Sleep(100);
            Assert.NotNull(form);
            // whileOpen runs while the dialog is still open, so any calls it makes reach the
            // service while the job is waiting.
            whileOpen?.Invoke();
            form.Invoke(new Action(() => ((Button)form.AcceptButton).PerformClick()));
            // Result waits for the job, which answers after the accept button has been pressed.
            return call.Result;
        }

        [Fact]
        public void TestTestPostAndCors()
        {
            Assert.NotNull(Started);
            var test = Call("GET", "Test", null);
            Assert.Contains("\"message\":\"OK!\"", test.Item2);
            Assert.StartsWith("application/json", test.Item3[HttpResponseHeader.ContentType]);
            Assert.Equal("*", test.Item3["Access-Control-Allow-Origin"]);
            Assert.Equal("GET, POST, OPTIONS", test.Item3["Access-Control-Allow-Methods"]);
            Assert.Equal("Content-Type", test.Item3["Access-Control-Allow-Headers"]);
            Assert.Contains("\"message\":\"OK! Mensagem recebida: hi\"", Call("POST", "TestPost", "{\"message\":\"hi\"}").Item2);
            // An empty body, and on the next line a cut-off JSON body, are both answered with an
            // empty message rather than an error.
            Assert.Contains("\"message\":\"OK! Mensagem recebida: \"", Call("POST", "TestPost", "").Item2);
            Assert.Contains("\"message\":\"OK! Mensagem recebida: \"", Call("POST", "TestPost", "{\"message\":").Item2);
            // An OPTIONS request, here on the Ping job, gets the CORS answer.
            Assert.Contains("\"message\":\"CORS\"", Call("OPTIONS", "Ping", null).Item2);
        }

        [Fact]
        public void TestError400AnswersBadRequest()
        {
            Assert.NotNull(Started);
            var answer = Call("GET", "TestError400", null);
            Assert.Equal(HttpStatusCode.BadRequest, answer.Item1);
            Assert.Contains("Formato inválido", answer.Item2);
        }

        [Fact]
        public void PingStoresTheInstallInfo()
        {
            Assert.NotNull(Started);
            Assert.Contains("Pong", Call("POST", "Ping", "{" + Install + "}").Item2);
            Assert.Equal(4242, UtilsConfiguration.InstallID);
            Assert.Equal("loja.example", UtilsConfiguration.FullInstallationDomain);
        }

        [Fact]
        public void ClientInfoAndRemoveLocalServer()
        {
            Assert.NotNull(Started);
            UtilsConfiguration.LocalServerIp = "127.0.0.1";
            Assert.Contains("127.0.0.1", Call("POST", "ClientInfo", "{" + Install + "}").Item2);
            Assert.Contains("OK", Call("POST", "RemoveLocalServer", "{" + Install + "}").Item2);
            // RemoveLocalServer clears the stored IP, and MainForm then reports the local server
            // as not configured.
            Assert.Null(UtilsConfiguration.LocalServerIp);
            Assert.Equal(global::CyraRel.Models.LocalServerStatus.NotConfigured, Started.GetLocalServerSituation().Status);
        }

        [Fact]
        public void ShowConfigAndConfigureLocalServerSaveOnOK()
        {
            Assert.NotNull(Started);
            UtilsConfiguration.LocalServerPort = 19203;
            string test = null, second = null;
            // While ConfigForm is open, a Test call still answers and a second ShowConfig is
            // refused as already requested. Both calls run inside whileOpen because afterwards the
            // dialog is gone.
            Assert.Contains("\"success\":true", CallConfirmingDialog<ConfigForm>("ShowConfig", "{" + Install + "}", () =>
            {
                test = Call("GET", "Test", null).Item2;
                second = Call("POST", "ShowConfig", "{" + Install + "}").Item2;
            }));
            Assert.Contains("OK!", test);
            Assert.Contains("já foi solicitada", second);
            // Accepting the dialog must leave the service port as the fixture set it.
            Assert.Equal(CyraRelHostFixture.Port, UtilsConfiguration.ServicePort);
            Assert.Contains("OK", CallConfirmingDialog<ConfigLocalServerServiceForm>("ConfigureLocalServer", "{" + Install + "}"));
            Assert.False(string.IsNullOrEmpty(UtilsConfiguration.LocalServerIp));
            // Undoes the local server set up by ConfigureLocalServer, so later tests do not see it
            // configured.
            Started.DisableLocalServer(true);
        }

        [Fact]
        public void NeedUpdateFormBlocksTheDialogs()
        {
            NeedUpdateForm needUpdate = null;
            // The form is created and shown on the host's UI thread. It is closed there in the
            // finally so that later tests can open dialogs again.
            Started.Invoke(new Action(() => { needUpdate = new NeedUpdateForm(); needUpdate.Show(); }));
            try
            {
                Assert.Contains("precisa ser atualizado", Call("POST", "ShowConfig", "{" + Install + "}").Item2);
            }
            finally { Started.Invoke(new Action(needUpdate.Close)); }
        }
    }
}
