using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using RalsaZo.TestaCertificado;
using SefazTls;
using Xunit;

namespace RalsaZo.Tests.TestaCertificado
{
    /// <summary>
    /// A test authority with an A1 certificate and an expired one, the tax authority's stand-in (stubs/sefaz-tls) reached
    /// as the proxy, and the authority trusted by this user (managed and btls stores) and shipped in the tool's CA folder.
    /// </summary>
    public class TestaCertificadoFixture : IDisposable
    {
        /// <summary>
        /// Eight characters of a GUID make the name unique to this run, so Dispose can find this
        /// run's certificates by their issuer.
        /// </summary>
        public readonly string CaName = "RalsaZo Teste CA " + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly CertificateAuthority Authority;
        public readonly string Pfx, ExpiredPfx;
        readonly SefazTlsServer server;
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        readonly string btlsTrust;

        public TestaCertificadoFixture()
        {
            Authority = new CertificateAuthority(Path.Combine(Path.GetTempPath(), CaName.Replace(' ', '_')), CaName);
            // Both certificates use the password 1234. The second is issued with -30 in place of
            // 365, which makes it already expired.
            Pfx = Authority.Issue("EMPRESA TESTE:12345678000199", "1234", 365, false);
            ExpiredPfx = Authority.Issue("EMPRESA TESTE:12345678000199", "1234", -30, false);
            Directory.CreateDirectory(UtilsTestaCertificado.GetPathCertificatesCA());
            // Places the authority in the tool's CA folder. File.Copy without overwrite throws if
            // the name already exists, which the unique name prevents.
            File.Copy(Authority.CertificatePath, Path.Combine(UtilsTestaCertificado.GetPathCertificatesCA(), CaName + ".crt"));
            Store(StoreName.Root, StoreLocation.CurrentUser, s => s.Add(new X509Certificate2(Authority.CertificatePath)));
            // openssl prints the subject hash that names files in an OpenSSL-style trust folder,
            // as hash.0. Here that folder is the one Mono's btls store reads.
            var hash = Process.Start(new ProcessStartInfo("openssl", "x509 -noout -subject_hash -in \"" + Authority.CertificatePath + "\"") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd().Trim();
            btlsTrust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono/new-certs/Trust", hash + ".0");
            Directory.CreateDirectory(Path.GetDirectoryName(btlsTrust));
            File.Copy(Authority.CertificatePath, btlsTrust, true);
            server = new SefazTlsServer(Authority);
            // Port 0 lets the system choose a free port, which is then read back from server.Port.
            server.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port, true);
        }

        /// <summary>
        /// Opens the store for writing, runs the action, then copies the certificates into a new
        /// collection so the caller can still use them after the store closes. The copy reflects
        /// any changes the action made.
        /// </summary>
        public static X509Certificate2Collection Store(StoreName name, StoreLocation location, Action<X509Store> action = null)
        {
            var store = new X509Store(name, location);
            store.Open(OpenFlags.ReadWrite);
            action?.Invoke(store);
            var certificates = new X509Certificate2Collection(store.Certificates);
            store.Close();
            return certificates;
        }

        public void Dispose()
        {
            // Puts back the proxy saved when the fixture was built.
            WebRequest.DefaultWebProxy = proxy;
            server.Stop();
            File.Delete(btlsTrust);
            File.Delete(Path.Combine(UtilsTestaCertificado.GetPathCertificatesCA(), CaName + ".crt"));
            Directory.Delete(Authority.Folder, true);
            // Clears Root and My in both the user and machine locations, because the tests also
            // install into the machine stores. Matching on the issuer removes the self-signed
            // authority as well.
            foreach (var location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
                foreach (var name in new[] { StoreName.Root, StoreName.My })
                    Store(name, location, s => s.RemoveRange(new X509Certificate2Collection(s.Certificates.Cast<X509Certificate2>().Where(c => c.Issuer.Contains(CaName)).ToArray())));
        }
    }

    public class TestaCertificadoTests : IClassFixture<TestaCertificadoFixture>, IDisposable
    {
        readonly TestaCertificadoFixture fixture;
        MainForm mainForm;

        // Made on the test's own thread, which then runs the form's methods and dialogs.
        MainForm form
        {
            // Built on first use through Field or Run, so a test that never touches the form never
            // creates one.
            get
            {
                if (mainForm == null)
                {
                    mainForm = new MainForm();
                    mainForm.Show();
                }
                return mainForm;
            }
        }

        public TestaCertificadoTests(TestaCertificadoFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            // The field is still null when the test never used the form.
            mainForm?.Dispose();
        }

        /// <summary>
        /// Reads a private instance field of the form, creating the form if needed. A wrong name
        /// makes GetField return null, and the call then throws.
        /// </summary>
        T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Calls one of the form's methods, answering the dialogs it opens in turn and closing (and collecting) its message boxes.
        /// </summary>
        List<string> Run(string method, params Action<Form>[] dialogs)
        {
            var messages = new List<string>();
            var answers = new Queue<Action<Form>>(dialogs);
            var seen = new HashSet<Form>();
            // A Windows Forms timer ticks on this thread while the invoked method waits in a modal
            // dialog's message loop. That is how the dialogs get answered.
            using (var timer = new Timer() { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // seen.Add returns false for a form already handled, so each form object is
                    // answered or closed only once. A prompt shown again must be a new form object
                    // to get an answer.
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible && seen.Add(f)).ToList())
                    {
                        // Message boxes are recognized by their private msgbox_text field. Any
                        // other form is treated as a dialog and takes the next answer in the
                        // queue.
                        var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null)
                        {
                            // If more dialogs open than there are answers, Dequeue throws inside
                            // the tick.
                            answers.Dequeue()(dialog);
                            continue;
                        }
                        messages.Add((string)text.GetValue(dialog));
                        dialog.Close();
                    }
                };
                timer.Start();
                // Only private parameterless instance methods can be called this way. The timer is
                // disposed once the method returns.
                typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(form, null);
            }
            return messages;
        }

        static Action<Form> File(string path) => f =>
        {
            // Finds the first FileDialog held in a private field of the dialog form, types the
            // path into its file name box and presses its open button.
            var dialog = f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(x => x.GetValue(f)).OfType<FileDialog>().First();
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
        };

        static Action<Form> Password(string password) => f =>
        {
            // Fills in the password prompt's text box and presses OK.
            f.Controls["txtPassword"].Text = password;
            ((Button)f.Controls["btnOk"]).PerformClick();
        };

        void SelectA1(string pfx = null)
        {
            Field<RadioButton>("radTypeA1").Checked = true;
            // A successful selection shows no message box.
            Assert.Empty(Run("SelectCertificate", File(pfx ?? fixture.Pfx), Password("1234")));
        }

        [Fact]
        public void SelectsAnA1CertificateAskingAgainAfterAWrongPassword()
        {
            Field<RadioButton>("radTypeA1").Checked = true;
            // Answers go in order: the file, then the wrong password, then the right one for the
            // prompt shown after the refusal. The message box in between does not use up an
            // answer.
            var messages = Run("SelectCertificate", File(fixture.Pfx), Password("errada"), Password("1234"));

            Assert.Equal(new[] { "Senha do certificado inválida" }, messages);
            Assert.Equal("EMPRESA TESTE:12345678000199", Field<Label>("lblName").Text);
            Assert.True(Field<GroupBox>("pnlSelectedCertficate").Visible);
        }

        [Fact]
        public void RefusesAnExpiredCertificate()
        {
            Field<RadioButton>("radTypeA1").Checked = true;
            var messages = Run("SelectCertificate", File(fixture.ExpiredPfx), Password("1234"));

            Assert.Equal(new[] { "Certificado vencido" }, messages);
            // The selected-certificate panel stays hidden after the refusal.
            Assert.False(Field<GroupBox>("pnlSelectedCertficate").Visible);
        }

        [Fact]
        public void ReloadsAndShowsTheCertificateChain()
        {
            SelectA1();
            // Clearing the box first proves the chain text comes from this call.
            Field<TextBox>("txtCetificateChain").Text = "";
            Assert.Empty(Run("LoadCertificateChain"));

            var chain = Field<TextBox>("txtCetificateChain").Text;
            // Index 1 is the authority; index 0 is the issued certificate, shown with its issuer.
            Assert.Contains("Cadeia [1] -- " + fixture.CaName, chain);
            Assert.Contains("Cadeia [0] -- EMPRESA TESTE:12345678000199 -- Emissor: " + fixture.CaName, chain);
        }

        [Fact]
        public void InstallsTheCertificateAndItsCaCertificates()
        {
            SelectA1();
            // Read before installing so the store can then be checked for this exact certificate.
            var certificate = Field<X509Certificate2>("selectedCertificate");

            Assert.Equal(new[] { "Certificado importado com sucesso" }, Run("InstallCertificate"));
            // The certificate goes into the machine's personal store, which the fixture clears at
            // the end.
            Assert.Contains(certificate, TestaCertificadoFixture.Store(StoreName.My, StoreLocation.LocalMachine).Cast<X509Certificate2>());
            // The chain install reports two certificates and leaves the authority in the machine's
            // root store.
            Assert.Equal(new[] { "2 certificados importados" }, Run("InstallChainCertificates"));
            Assert.Contains(TestaCertificadoFixture.Store(StoreName.Root, StoreLocation.LocalMachine).Cast<X509Certificate2>(), c => c.Subject == "CN=" + fixture.CaName);
        }

        [Fact]
        public void TestsTheConnectionForTwoStatesAndBothModels()
        {
            SelectA1();
            // Two states, two models and two versions make eight runs, and each run must report
            // success.
            foreach (var state in new[] { "SP", "RS" })
                foreach (var model in new[] { "NFe", "NFCe" })
                    foreach (var version in new[] { "3.10", "4.00" })
                    {
                        Field<ComboBox>("cboState").SelectedItem = state;
                        Field<ComboBox>("cboInvoiceModel").SelectedItem = model;
                        Field<ComboBox>("cboInvoiceVersion").SelectedItem = version;

                        Assert.Equal(new[] { "Teste executado com sucesso!" }, Run("TestConnection"));
                    }
            // The stand-in refused each lot (not an enviNFe) and, for 3.10, answered with the state of the header the tool sent.
            var log = Field<TextBox>("txtLog").Text;
            // Splitting on a tag and subtracting one counts how often it occurs. One refusal per
            // run gives 8.
            Assert.Equal(8, log.Split(new[] { "<cStat>215</cStat>" }, StringSplitOptions.None).Length - 1);
            // Only the 3.10 runs echo the header: two per state, one for each model.
            Assert.Equal(2, log.Split(new[] { "<cUF>35</cUF>" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(2, log.Split(new[] { "<cUF>43</cUF>" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void ListsAndInstallsTheServiceCertificates()
        {
            SelectA1();
            Field<ComboBox>("cboState").SelectedItem = "RS";

            Assert.Empty(Run("ListWebserviceCertificates"));
            // With RS chosen, the listed chain is that of the RS service host, issued by the test
            // authority.
            Assert.Contains("Cadeia [0] -- nfe.sefazrs.rs.gov.br -- Emissor: " + fixture.CaName, Field<TextBox>("txtWebserviceCetificateChain").Text);
            Assert.Empty(Run("InstallWebserviceCertificates"));
            // The installed service certificate lands in the machine's personal store with the
            // test authority as its issuer, so the fixture's cleanup removes it.
            Assert.Contains(TestaCertificadoFixture.Store(StoreName.My, StoreLocation.LocalMachine).Cast<X509Certificate2>(), c => c.Subject == "CN=nfe.sefazrs.rs.gov.br" && c.Issuer.Contains(fixture.CaName));
        }
    }
}
