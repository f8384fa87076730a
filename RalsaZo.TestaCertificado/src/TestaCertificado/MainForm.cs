/*
 * Provides a window for choosing a client certificate from a token store, a password-protected PFX
 * file, or a CER/CRT file. It shows that certificate's chain, installs the certificate and its
 * chain into the local machine stores, and probes NFe/NFCe authorization webservices with it. The
 * chosen certificate is kept in selectedCertificate and read by every action. webserviceInfo holds
 * the endpoint that ServiceChanged picks from the state, model and version combos. Button handlers
 * only delegate to private methods. Each action wraps its work in try/catch and logs through
 * BaseLog to both the on-screen log box and a per-session text file.
 */
using RalsaZo.Library.Extensions;
using RalsaZo.ZenvoVo.Exceptions;
using RalsaZo.TestaCertificado.Models;
using RalsaZo.Models.Fiscal;
using CyraRel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RalsaZo.TestaCertificado
{
    /// <summary>
    /// The certificate panel hosts every action except selection. It is made visible only once
    /// SelectCertificate accepts a certificate, which is how those actions get a non-null
    /// selectedCertificate through the UI.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Set by SelectCertificate. It is reset to null at the start of each selection and on any
        /// caught failure, and it is read by the chain, install and webservice actions.
        /// </summary>
        X509Certificate2 selectedCertificate = null;
        /// <summary>
        /// Fixed once in MainForm_Load, so every BaseLog call during the run appends to the same
        /// file.
        /// </summary>
        string logPath = null;
        /// <summary>
        /// Recomputed by ServiceChanged from the three combos. It is null when the list has no
        /// entry for that combination, which TestConnection and ListWebserviceCertificates check
        /// before use.
        /// </summary>
        WebServiceInfo webserviceInfo = null;

        public MainForm()
        {
            // Only builds controls and wires events; all data setup waits for MainForm_Load.
            InitializeComponent();
        }

        #region Events

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Keeps the certificate actions out of reach until SelectCertificate succeeds.
            pnlSelectedCertficate.Visible = false;

            // The file name carries the start time down to the second, so each launch writes a new
            // file. For example, a start at 14:05:09 ends the name in -14-05-09.txt. The folder
            // itself is created lazily in BaseLog.
            logPath = string.Format("{0}/{1}.txt", UtilsTestaCertificado.GetLogFolder(), DateTime.Now.ToString("yyyy-MM_dd-HH-mm-ss"));

            // Under a debugger, the A1 file option replaces the designer's default A3 token
            // option.
            if (Debugger.IsAttached)
            {
                radTypeA1.Checked = true;
            }

            cboState.Items.Clear();
            // Distinct, sorted state codes taken from the city list, so each state appears once
            // even though many cities share it.
            var listCities = CityInformation.List().Select(a => a.State).Distinct().OrderBy(a => a).ToList();
            for (int c = 0; c < listCities.Count; c++)
            {
                cboState.Items.Add(listCities[c]);

                // Setting SelectedIndex here fires cboState_SelectedIndexChanged while the other
                // combos are still empty. If SP is absent, the combo keeps no selection.
                if (listCities[c].Equals("SP") == true)
                    cboState.SelectedIndex = c;
            }

            cboInvoiceModel.Items.Clear();
            // Items are enum names, which ServiceChanged compares case-insensitively against
            // WebServiceInfo.InvoiceModel.ToString().
            cboInvoiceModel.Items.Add(InvoiceModelEnum.NFe.ToString());
            cboInvoiceModel.Items.Add(InvoiceModelEnum.NFCe.ToString());
            cboInvoiceModel.SelectedIndex = 0;

            cboInvoiceVersion.Items.Clear();
            // These strings must match WebServiceInfo.Version apart from case, and TestConnection
            // only has clients for 3.10 and 4.00.
            cboInvoiceVersion.Items.Add("3.10");
            cboInvoiceVersion.Items.Add("4.00");
            cboInvoiceVersion.SelectedIndex = 0;

            cboProtocol.Items.Clear();
            cboProtocol.Items.Add(SecurityProtocolType.SystemDefault.ToString());
            cboProtocol.Items.Add(SecurityProtocolType.Tls.ToString());
            cboProtocol.Items.Add(SecurityProtocolType.Tls11.ToString());
            cboProtocol.Items.Add(SecurityProtocolType.Tls12.ToString());
            // Index 3 is Tls12, so TLS 1.2 is the protocol applied by default before each
            // webservice request.
            cboProtocol.SelectedIndex = 3;

            // Fails the form load if any state from the city list has no webservice entry at all.
            // Every state offered therefore has at least one URL, though not necessarily for every
            // model and version.
            var list = WebServiceInfo.List();
            foreach (var state in listCities)
            {
                if (list.Exists(a => a.State.Equals(state, StringComparison.CurrentCultureIgnoreCase)) == false)
                    throw new InvalidOperationException(string.Format("Url webservice {0} não encontrada", state));
            }

            cboCertificateStoreName.Items.Clear();
            // Only these two names are offered. InstallCertificate maps My to StoreName.My and
            // anything else to StoreName.Root.
            cboCertificateStoreName.Items.Add("My");
            cboCertificateStoreName.Items.Add("Root");
            cboCertificateStoreName.SelectedIndex = 0;

            // Explicit final lookup, so webserviceInfo and the URL box reflect the combo values
            // once all of them are filled.
            ServiceChanged();
        }

        private void btnSelectCertificate_Click(object sender, EventArgs e)
        {
            SelectCertificate();
        }

        private void btnLoadCertificateChain_Click(object sender, EventArgs e)
        {
            // Rebuilds the chain view from the current stores, so certificates installed since the
            // selection are taken into account.
            LoadCertificateChain();
        }

        private void btnInstallCertificate_Click(object sender, EventArgs e)
        {
            InstallCertificate();
        }

        private void btnInstallRootCertificates_Click(object sender, EventArgs e)
        {
            InstallChainCertificates();
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            TestConnection();
        }

        private void btnListWebserviceCertificates_Click(object sender, EventArgs e)
        {
            ListWebserviceCertificates();
        }

        private void btnInstallWebserviceCertificates_Click(object sender, EventArgs e)
        {
            InstallWebserviceCertificates();
        }

        private void cboState_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServiceChanged();
        }

        private void cboInvoiceModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServiceChanged();
        }

        private void cboInvoiceVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServiceChanged();
        }

        private void cboProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Protocol is not part of the endpoint lookup; it is read only when a request is made.
            // Changing it still clears the server chain text through ServiceChanged.
            ServiceChanged();
        }


        #endregion

        #region Methods

        /// <summary>
        /// Clears the previous state first, so a cancelled or failed selection leaves no stale
        /// certificate or chain text. The radio buttons pick the source, with CerFile as the
        /// fallback when neither A3 nor A1 is checked.
        /// </summary>
        private void SelectCertificate()
        {
            pnlSelectedCertficate.Visible = false;
            txtCetificateChain.Text = string.Empty;
            selectedCertificate = null;

            var type = CertificateTypeEnum.None;
            if (radTypeA3.Checked == true)
                type = CertificateTypeEnum.A3;
            else if (radTypeA1.Checked == true)
                type = CertificateTypeEnum.A1;
            else
                type = CertificateTypeEnum.CerFile;

            // A CER/CRT file loads without a private key, so the webservice panel, which presents
            // the certificate as a client credential, is hidden for that type.
            pnlConnectionTest.Visible = (type != CertificateTypeEnum.CerFile);

            try
            {
                selectedCertificate = SelectCertificate(this, type);

                // Null covers cancelled dialogs, rejected files and load errors the overload
                // already reported, so this message can follow another one.
                if (selectedCertificate == null)
                {
                    pnlSelectedCertficate.Visible = false;
                    UtilsTestaCertificado.ShowMessageBoxError(this, "Certificado não selecionado", null, MethodBase.GetCurrentMethod());
                    return;
                }

                // An expired certificate leaves the panel hidden, which blocks the chain and
                // install actions for it.
                if (selectedCertificate.NotAfter < DateTime.Now)
                {
                    pnlSelectedCertficate.Visible = false;
                    UtilsTestaCertificado.ShowMessageBoxError(this, "Certificado vencido", null, MethodBase.GetCurrentMethod());
                    return;
                }

                pnlSelectedCertficate.Visible = true;
                this.lblName.Text = new CertificateInfo(selectedCertificate).ShortName;

                // The chain is loaded automatically right after a successful selection.
                LoadCertificateChain();
            }
            catch (Exception ex)
            {
                selectedCertificate = null;
                pnlSelectedCertficate.Visible = false;
                LogError(string.Format("Erro na seleção do certificado -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro na seleção do certificado -- {0}", ex.Message), ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns the chosen certificate or null. Problems inside each branch are reported with a
        /// message box and turned into a null result rather than an exception. flagExportable only
        /// affects PFX loading, where it adds the Exportable key flag.
        /// </summary>
        private X509Certificate2 SelectCertificate(IWin32Window owner, CertificateTypeEnum type, bool flagExportable = false)
        {
            X509Certificate2 selectedCertificate = null;

            if (type == CertificateTypeEnum.A3)
            {
                Log("Usuário escolheu tipo de Certificado A3 (Token)");

                X509CertificateCollection collection = null;

                try
                {
                    // StoreName defaults to My, so this reads the current user's personal store,
                    // opened read-only.
                    var store = new X509Store(StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadOnly);
                    var valid = new X509Certificate2Collection();

                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append("Lista de certificados:\r\n");
                    foreach (var cert in store.Certificates)
                    {
                        // Every certificate is logged whether or not it passes the filter, which
                        // helps diagnose a token certificate that does not appear.
                        stringBuilder.AppendFormat("SubjectName: {0} -- IssuerName: {1} -- ExpirationDate: {2} -- HasPrivateKey: {3}\r\n", cert.SubjectName.Name, cert.IssuerName.Name, cert.GetExpirationDateString(), cert.HasPrivateKey);
                        // A certificate is kept if its subject contains A3 anywhere, or if it has
                        // a private key and its subject lacks A1. For example, a subject marked A1
                        // with a key is dropped, while an unmarked subject with a key is kept.
                        if (cert.SubjectName.Name.IndexOf("A3", StringComparison.CurrentCultureIgnoreCase) != -1 || (cert.HasPrivateKey == true && cert.SubjectName.Name.IndexOf("A1", StringComparison.CurrentCultureIgnoreCase) == -1))
                            valid.Add(cert);
                    }

                    Log("Lista de certificados instalados", stringBuilder.ToString());

                    if (valid.Count == 0)
                    {
                        Log("Nenhum certificado encontrado");
                        UtilsTestaCertificado.ShowMessageBoxInformation(owner, "Nenhum certificado do tipo A3 encontrado no seu computador\r\n\r\n1- Verifique se o dispositivo do certificado está corretamente conectado no seu computador\r\n\r\n2- Verifique se o certificado foi instalado corretamente. Cada certificado possui um processo de instalação que precisa ser executado, solicite ao fornecedor do seu certificado o manual de instalação do certificado e execute a instalação no seu computador");
                        return null;
                    }

                    // A cancelled dialog yields an empty collection, which the count check below
                    // turns into null.
                    collection = X509Certificate2UI.SelectFromCollection(valid, "Certificados", "Por favor selecione um certificado", X509SelectionFlag.SingleSelection);
                }
                catch (Exception ex)
                {
                    LogError(string.Format("Erro ao listar os certificados do seu computador -- {0}", ex.Message), ex);
                    UtilsTestaCertificado.ShowMessageBoxError(owner, string.Format("Erro ao listar os certificados do seu computador. Certifique-se que o Token do certificado está conectado e que o processo de instalação desse certificado foi executado corretamente.\r\nErro: {0}", ex.Message), ex, MethodBase.GetCurrentMethod());
                    return null;
                }

                if (collection == null || collection.Count == 0)
                    return null;

                // SingleSelection allows at most one element, so index 0 is the user's choice.
                selectedCertificate = (X509Certificate2)collection[0];
            }
            else if (type == CertificateTypeEnum.A1)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.CheckFileExists = true;
                openFileDialog.Filter = "Personal Information Exchange (*.pfx)|*.pfx";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Rechecks existence after the dialog closes, right before the file is read.
                    if (File.Exists(openFileDialog.FileName) == false)
                    {
                        UtilsTestaCertificado.ShowMessageBoxError(owner, string.Format("Arquivo não encontrado: {0}", openFileDialog.FileName), null, MethodBase.GetCurrentMethod());
                        return null;
                    }
                    Log(string.Format("Usuário escolheu tipo de Certificado A1 (Arquivo): {0}", openFileDialog.FileName));

                    var info = new FileInfo(openFileDialog.FileName);
                    string password = null;
                    // Loops until a password loads the file, the password dialog is cancelled
                    // (returns null), or a non-password error occurs (leaves with
                    // selectedCertificate still null).
                    do
                    {
                        if (NFeCertificatePasswordForm.ShowDialog(owner, info.Name, out password) != DialogResult.OK)
                            return null;

                        try
                        {
                            // MachineKeySet places the private key in the machine key container;
                            // Exportable is added only on request.
                            if (flagExportable == true)
                                selectedCertificate = new X509Certificate2(openFileDialog.FileName, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                            else
                                selectedCertificate = new X509Certificate2(openFileDialog.FileName, password, X509KeyStorageFlags.MachineKeySet);
                        }
                        catch (Exception ex)
                        {
                            // Password failures are recognized by message text in English or
                            // Portuguese, or by an inner Pkcs12.Import message. They loop back for
                            // another password. Any other error is logged and ends the loop.
                            if (ex.Message.Contains("password") == true || ex.Message.Contains("senha") == true || (ex.InnerException != null && ex.InnerException.Message.Contains("Pkcs12.Import") == true))
                            {
                                UtilsTestaCertificado.ShowMessageBoxError(owner, "Senha do certificado inválida", ex, MethodBase.GetCurrentMethod());
                                continue;
                            }

                            var strMessage = string.Format("Erro na leitura do certificado: {0}", ex.Message);
                            LogError(strMessage, ex);
                            UtilsTestaCertificado.ShowMessageBoxError(owner, strMessage, new CertificateException(strMessage), MethodBase.GetCurrentMethod());
                        }
                        // Reached after a successful load or a non-password error; both leave the
                        // loop.
                        break;
                    }
                    while (true);
                }
            }
            else if (type == CertificateTypeEnum.CerFile)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.CheckFileExists = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var info = new FileInfo(openFileDialog.FileName);
                    if (info.Exists == false)
                    {
                        UtilsTestaCertificado.ShowMessageBoxError(owner, string.Format("Arquivo não encontrado: {0}", openFileDialog.FileName), null, MethodBase.GetCurrentMethod());
                        return null;
                    }

                    // The check is case-insensitive through ToLower, so .CER passes as well as
                    // .cer.
                    var extensionsAllowed = new string[] { ".crt", ".cer" };
                    if (extensionsAllowed.Contains(info.Extension.ToLower()) == false)
                    {
                        UtilsTestaCertificado.ShowMessageBoxError(owner, string.Format("Extensão de arquivo ({0}) não aceita. Selecione arquivos com a extensão: {1}", info.Extension, string.Join(",", extensionsAllowed)), null, MethodBase.GetCurrentMethod());
                        return null;
                    }

                    Log(string.Format("Usuário escolheu tipo de Certificado CER: {0}", info.FullName));
                    try
                    {
                        // Loads only the public certificate. Wrapping it in X509Certificate2 gives
                        // the API that the chain and store code use.
                        selectedCertificate = new X509Certificate2(X509Certificate.CreateFromCertFile(info.FullName));
                    }
                    catch (Exception ex)
                    {
                        LogError(string.Format("Erro ao abrir o arquivo do certificado -- Path: {0} -- Erro: {1}", info.FullName, ex.Message), ex);
                        UtilsTestaCertificado.ShowMessageBoxError(owner, string.Format("Erro ao abrir o arquivo do certificado -- Path: {0} -- Erro: {1}", info.FullName, ex.Message));
                    }
                }
            }

            // Every unselected or failed path of the three branches ends here, so the success log
            // only runs for a loaded certificate.
            if (selectedCertificate == null)
                return null;

            Log("Certificado Selecionado", new CertificateInfo(selectedCertificate).FullInfo);
            return selectedCertificate;
        }

        /// <summary>
        /// Builds the chain without revocation checks, ignoring validity-period and key-usage
        /// problems, so a chain is listed even for certificates that fail normal validation. The
        /// Verify results shown alongside use the default policy, so Build can report true while
        /// Verify reports false.
        /// </summary>
        private void LoadCertificateChain()
        {
            txtCetificateChain.Text = "Carregando...";
            // Forces a repaint so the placeholder shows while the synchronous chain build blocks
            // the UI thread.
            txtCetificateChain.Refresh();

            CertificateInfo info = null;
            var sb = new StringBuilder();
            try
            {
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid | X509VerificationFlags.IgnoreWrongUsage;
                var build = chain.Build(selectedCertificate);
                Log(string.Format("Verify={0}, X509Chain.Build={1}", selectedCertificate.Verify(), build));
                sb.AppendFormat(string.Format("Verify={0}, X509Chain.Build={1}\r\n", selectedCertificate.Verify(), build));

                // Status entries only go to the log, not to the text box.
                for (int c = 0; c < chain.ChainStatus.Length; c++)
                {
                    Log(string.Format("ChainStatus [{0}/{1}] {2} {3}", c + 1, chain.ChainStatus.Length, chain.ChainStatus[c].Status, chain.ChainStatus[c].StatusInformation));
                }

                // Walks from the last element, the root end, down to index 0, the selected
                // certificate itself, so the text lists the root first.
                for (int i = chain.ChainElements.Count - 1; i >= 0; i--)
                {
                    var eleCert = chain.ChainElements[i].Certificate;

                    eleCert.Verify();

                    info = new CertificateInfo(eleCert);
                    Log(string.Format("Cadeia [{0}]\r\n{1}", i, info.FullInfo));
                    sb.AppendFormat(string.Format("Cadeia [{0}] -- {1} -- Verifiy: {2}\r\n", i, info.ShortInfo, eleCert.Verify()));
                }

                this.txtCetificateChain.Text = sb.ToString();
            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro ao carregar a cadeia do certificado -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro ao carregar a cadeia do certificado -- {0}", ex.Message));
                this.txtCetificateChain.Text = string.Format("ERROR {0}", ex.Message);
            }
        }

        /// <summary>
        /// Writes to LocalMachine, which needs write access to the machine stores. Failures come
        /// back from ImportCertificate as exceptions and are shown here.
        /// </summary>
        private void InstallCertificate()
        {
            try
            {
                // Any text other than My, which in practice is Root, selects the trusted root
                // store.
                var storeName = cboCertificateStoreName.Text.Equals("My") == true ? StoreName.My : StoreName.Root;
                ImportCertificate(selectedCertificate, StoreLocation.LocalMachine, storeName);
                UtilsTestaCertificado.ShowMessageBoxInformation(this, "Certificado importado com sucesso");
            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro no processo de importação -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro no processo de importação -- {0}", ex.Message));
            }
        }

        /// <summary>
        /// Uses the same relaxed chain policy as LoadCertificateChain. Each issuer is installed
        /// into LocalMachine Root from the CA folder file whose thumbprint matches, and the
        /// certificate itself (index 0) goes into LocalMachine My. A failure on one element is
        /// counted and the loop moves on to the next.
        /// </summary>
        private void InstallChainCertificates()
        {
            try
            {
                var path = UtilsTestaCertificado.GetPathCertificatesCA();

                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid | X509VerificationFlags.IgnoreWrongUsage;
                // The Build result is ignored; whatever elements the chain holds after Build are
                // processed, even if the chain is incomplete.
                chain.Build(selectedCertificate);

                Int32 imported = 0;
                Int32 error = 0;
                for (int i = chain.ChainElements.Count - 1; i >= 0; i--)
                {
                    X509Certificate2 eleCert = chain.ChainElements[i].Certificate;

                    // Issuers are installed from the local CA folder copy, not from the chain
                    // element, so an issuer missing from the folder counts as an error.
                    if (i != 0)
                    {
                        var pathRoot = FindPathRootCertificate(eleCert.Thumbprint, path);
                        if (string.IsNullOrEmpty(pathRoot) == true)
                        {
                            error++;
                            Log(string.Format("Thumbprint do certificado raiz não encontrado na pasta de certificados raiz ({0}) -- Subject: {1} -- Thumbprint: {2}", path, eleCert.SubjectName.Name, eleCert.Thumbprint));
                            continue;
                        }

                        try
                        {
                            ImportCertificate(pathRoot, StoreLocation.LocalMachine, StoreName.Root);
                            imported++;
                        }
                        catch (Exception ex)
                        {
                            error++;
                            LogError(ex.Message, ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            ImportCertificate(eleCert, StoreLocation.LocalMachine, StoreName.My);
                            imported++;
                        }
                        catch (Exception ex)
                        {
                            error++;
                            LogError(ex.Message, ex);
                        }
                    }
                }

                Log(string.Format("Resultado importação certificado -- {0} successo / {1} erro", imported, error));
                // Picks the message from the two counters. For example, three elements with one
                // issuer missing from the folder give imported 2 and error 1, which reaches the
                // mixed message in the last branch.
                if (error == 0 && imported == 0)
                {
                    UtilsTestaCertificado.ShowMessageBoxError(this, "Nehum certificado carregado na cadeia");
                }
                else if (error == 0)
                {
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, string.Format("{0} certificados importados", imported));
                }
                else if (imported == 0)
                {
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, string.Format("Todos {0} certificados não puderam ser importados", error));
                }
                else
                {
                    UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("{0} certificados importados com sucesso e {1} com erro", imported, error));
                }
            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro no processo de importação -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro no processo de importação -- {0}", ex.Message));
            }
        }

        /// <summary>
        /// Scans every file under the folder recursively and loads each .cer or .crt file. It
        /// compares the file's hash string to the thumbprint and returns the first matching path,
        /// or null. A file that fails to load throws out of the method.
        /// </summary>
        private string FindPathRootCertificate(string thumbprint, string pathRootCertificates)
        {
            var directory = new DirectoryInfo(pathRootCertificates);
            var files = directory.GetFiles("*.*", SearchOption.AllDirectories);

            string[] extensionsAllowed = new string[] { ".crt", ".cer" };
            foreach (var file in files)
            {
                if (extensionsAllowed.Contains(file.Extension.ToLower()) == false)
                    continue;

                var cert = X509Certificate.CreateFromCertFile(file.FullName);
                // Both GetCertHashString and Thumbprint produce uppercase hex of the same hash, so
                // a plain Equals matches them.
                if (cert.GetCertHashString().Equals(thumbprint) == true)
                    return file.FullName;
            }

            return null;
        }

        /// <summary>
        /// Loads a public certificate file and delegates, so both overloads share the same logging
        /// and error wrapping.
        /// </summary>
        private void ImportCertificate(string path, StoreLocation storeLocation, StoreName storeName)
        {
            var cert = new X509Certificate2(X509Certificate.CreateFromCertFile(path));
            ImportCertificate(cert, storeLocation, storeName);
        }

        /// <summary>
        /// Opens the store read-write and adds a copy of the certificate. Failures are logged and
        /// rethrown as InvalidOperationException, so callers can count or report them.
        /// </summary>
        private void ImportCertificate(X509Certificate2 certificate, StoreLocation storeLocation, StoreName storeName)
        {
            Log(string.Format("Importa certificado para {0}/{1} -- Subject: {2} -- Thumbprint: {3}", storeLocation.ToString(), storeName.ToString(), certificate.Subject, certificate.Thumbprint));

            try
            {
                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadWrite);
                store.Add(new X509Certificate2(certificate));
                store.Close();
            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro ao importar o certificate para {0}/{1} -- {2}", storeLocation.ToString(), storeName.ToString(), ex.Message), ex);
                throw new InvalidOperationException(string.Format("Erro ao importar o certificate para o repositório {0} -- {1}", storeLocation.ToString(), ex.Message), ex);
            }
        }

        /// <summary>
        /// Sets the process-wide protocol from the combo, then calls the authorization batch
        /// operation of the client matching model and version. The call sends a placeholder
        /// document over SOAP 1.2 on HTTPS, with the selected certificate as client credential.
        /// </summary>
        private void TestConnection()
        {
            if (webserviceInfo == null)
            {
                UtilsTestaCertificado.ShowMessageBoxError(this, "Url do webservice não disponível");
                return;
            }

            // The capital of the endpoint's state supplies the state code for the 3.10 headers;
            // this state match is case-sensitive.
            var city = CityInformation.List().Where(a => a.State.Equals(webserviceInfo.State) == true && a.IsCapital == true).FirstOrDefault();

            var serviceUrl = webserviceInfo.SendUrl;

            // ServicePointManager.SecurityProtocol is global to the process and stays set after
            // this call, so later requests use it too.
            if (cboProtocol.Text.Equals(SecurityProtocolType.Tls.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            else if (cboProtocol.Text.Equals(SecurityProtocolType.Tls11.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
            }
            else if (cboProtocol.Text.Equals(SecurityProtocolType.Tls12.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            else
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            }

            Log(string.Format("Testa webservice {0} {1} -- url: {2} -- protocolo: {3}", webserviceInfo.State, webserviceInfo.Version, serviceUrl, ServicePointManager.SecurityProtocol.ToString()));
            try
            {
                // The form is disabled for the blocking call and re-enabled in every branch and in
                // the catch.
                this.Enabled = false;

                var xmlDoc = new XmlDocument();
                // The payload is a minimal placeholder element, not a real invoice batch.
                xmlDoc.LoadXml("<test></test>");

                CustomBinding binding = new CustomBinding();
                // SOAP 1.2 text encoding plus an HTTPS transport that requires a client
                // certificate, which is the one assigned to each client below.
                binding.Elements.Add(new TextMessageEncodingBindingElement() { MessageVersion = MessageVersion.Soap12 });
                binding.Elements.Add(new HttpsTransportBindingElement() { RequireClientCertificate = true });

                EndpointAddress endpoint = new EndpointAddress(serviceUrl);
                // Dispatch depends only on model and version. The same generated client is used
                // for any state; only the endpoint address changes. The 3.10 clients send a header
                // with version and state code, while the 4.00 clients take none.
                if (webserviceInfo.InvoiceModel.ToString().Equals(InvoiceModelEnum.NFe.ToString(), StringComparison.CurrentCultureIgnoreCase) == true && webserviceInfo.Version.Equals("3.10", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    var wsNFe310 = new NFe_SP_Autorizacao310.NfeAutorizacaoSoap12Client(binding, endpoint);
                    wsNFe310.ClientCredentials.ClientCertificate.Certificate = selectedCertificate;
                    var nfeHeader310 = new NFe_SP_Autorizacao310.nfeCabecMsg()
                    {
                        versaoDados = webserviceInfo.Version,
                        cUF = city.StateIbgeCode.ToString()
                    };

                    var response = wsNFe310.nfeAutorizacaoLote(ref nfeHeader310, xmlDoc);
                    this.Enabled = true;

                    Log("Teste Webservice OK", response.OuterXml);
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, "Teste executado com sucesso!");
                }
                else if (webserviceInfo.InvoiceModel.ToString().Equals(InvoiceModelEnum.NFe.ToString(), StringComparison.CurrentCultureIgnoreCase) == true && webserviceInfo.Version.Equals("4.00", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    var wsNFe400 = new NFe_SP_Autorizacao400.NFeAutorizacao4Soap12Client(binding, endpoint);
                    wsNFe400.ClientCredentials.ClientCertificate.Certificate = selectedCertificate;

                    var response = wsNFe400.nfeAutorizacaoLote(xmlDoc);
                    this.Enabled = true;

                    Log("Teste Webservice OK", response.OuterXml);
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, "Teste executado com sucesso!");
                }
                else if (webserviceInfo.InvoiceModel.ToString().Equals(InvoiceModelEnum.NFCe.ToString(), StringComparison.CurrentCultureIgnoreCase) == true && webserviceInfo.Version.Equals("3.10", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    var wsNFe310 = new NFCe_RS_Autorizacao310.NfeAutorizacaoSoapClient(binding, endpoint);
                    wsNFe310.ClientCredentials.ClientCertificate.Certificate = selectedCertificate;
                    var nfeHeader310 = new NFCe_RS_Autorizacao310.nfeCabecMsg()
                    {
                        versaoDados = webserviceInfo.Version,
                        cUF = city.StateIbgeCode.ToString()
                    };

                    var response = wsNFe310.nfeAutorizacaoLote(ref nfeHeader310, xmlDoc);
                    this.Enabled = true;

                    Log("Teste Webservice OK", response.OuterXml);
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, "Teste executado com sucesso!");
                }
                else if (webserviceInfo.InvoiceModel.ToString().Equals(InvoiceModelEnum.NFCe.ToString(), StringComparison.CurrentCultureIgnoreCase) == true && webserviceInfo.Version.Equals("4.00", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    var wsNFe400 = new NFCe_RS_Autorizacao400.NFeAutorizacao4SoapClient(binding, endpoint);
                    wsNFe400.ClientCredentials.ClientCertificate.Certificate = selectedCertificate;

                    var response = wsNFe400.nfeAutorizacaoLote(xmlDoc);
                    this.Enabled = true;

                    Log("Teste Webservice OK", response.OuterXml);
                    UtilsTestaCertificado.ShowMessageBoxInformation(this, "Teste executado com sucesso!");
                }
                else
                {
                    this.Enabled = true;
                    UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Combinação não esperada de UF ({0}), Modelo ({1}), Versão ({2})", webserviceInfo.State, webserviceInfo.InvoiceModel, webserviceInfo.Version));
                }
            }
            catch (Exception ex)
            {
                this.Enabled = true;
                // ExceptionHelper turns a recognized failure into a more descriptive exception
                // using the certificate and URL. When it returns null, the raw message is shown
                // instead.
                var newEx = ExceptionHelper.GetZenvoVoException(ex, selectedCertificate, serviceUrl);
                if (newEx != null)
                {
                    LogError(string.Format("Teste Webservice ERRO -- {0}", newEx.Message), newEx);
                    UtilsTestaCertificado.ShowMessageBoxError(this, newEx.Message);
                }
                else
                {
                    LogError(string.Format("Teste Webservice ERRO -- {0}", ex.Message), ex);
                    UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Makes an HTTPS request only to capture the server chain inside the validation callback.
        /// The callback writes the chain to the text box and the log, and returns whether TLS
        /// reported no policy errors.
        /// </summary>
        private void ListWebserviceCertificates()
        {
            if (webserviceInfo == null)
            {
                UtilsTestaCertificado.ShowMessageBoxError(this, "Url do webservice não disponível");
                return;
            }

            var city = CityInformation.List().Where(a => a.State.Equals(webserviceInfo.State) == true && a.IsCapital == true).FirstOrDefault();
            var serviceUrl = webserviceInfo.SendUrl;

            if (cboProtocol.Text.Equals(SecurityProtocolType.Tls.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            else if (cboProtocol.Text.Equals(SecurityProtocolType.Tls11.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
            }
            else if (cboProtocol.Text.Equals(SecurityProtocolType.Tls12.ToString()))
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            else
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            }

            Log(string.Format("Lista certificados webservice {0} {1} -- url: {2} -- protocolo: {3}", webserviceInfo.State, webserviceInfo.Version, serviceUrl, ServicePointManager.SecurityProtocol.ToString()));

            try
            {
                string chainText = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceUrl);
                // Redirects are not followed, so the chain reported belongs to the configured
                // host.
                request.AllowAutoRedirect = false;
                request.ClientCertificates.Add(selectedCertificate);

                this.txtWebserviceCetificateChain.Text = "Carregando...";
                this.txtWebserviceCetificateChain.Refresh();

                // Runs during the TLS handshake, before any HTTP response is read, with install
                // false so the chain is only listed.
                request.ServerCertificateValidationCallback += delegate (Object sender, X509Certificate callbackCertificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    CallbackResolveWebserviceCertificates(serviceUrl, chain, false, out chainText);
                    this.txtWebserviceCetificateChain.Text = chainText;
                    Log(string.Format("Certificados de {0}:\r\n{1}", serviceUrl, chainText));

                    // Returning false on any policy error makes GetResponse fail, which the inner
                    // catch logs and ignores because the chain text is already filled.
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                try
                {
                    var response = request.GetResponse();
                    response.Close();
                }
                catch (Exception ex)
                {
                    //*** ESPERA ERRO NA PÁGINA, POIS TODO O HANDSHAKE JÁ FOI REALIZADO E OS CERTIFICADOS JÁ PODEM SER LISTADOS ***//
                    LogError(string.Format("Erro ignorado ao realizar o request para listar os certificados do webservice -- url: {0} -- Error: {1}", serviceUrl, ex.Message), ex);
                }

            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro ao listar os certificados do webservice -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro ao listar os certificados do webservice -- {0}", ex.Message));
            }
        }

        /// <summary>
        /// Unlike ListWebserviceCertificates, the URL comes from the state combo alone: the first
        /// entry for that state, whatever the model and version. It passes install true, so the
        /// server chain is written to the machine stores.
        /// </summary>
        private void InstallWebserviceCertificates()
        {
            var stateCode = cboState.Text;
            // Case-insensitive match that also requires a capital city for the state, used here as
            // the validity check.
            var city = CityInformation.List().Where(a => a.State.Equals(stateCode, StringComparison.CurrentCultureIgnoreCase) == true && a.IsCapital == true).FirstOrDefault();
            if (city == null)
            {
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("UF {0} inválida", stateCode));
                return;
            }

            var ws = WebServiceInfo.List().Where(a => a.State.Equals(stateCode, StringComparison.CurrentCultureIgnoreCase) == true).FirstOrDefault();
            if (ws == null)
            {
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Url webservice para a UF {0} não encontrada", stateCode));
                return;
            }

            var serviceUrl = ws.SendUrl;

            try
            {
                string chainText = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceUrl);
                request.AllowAutoRedirect = false;
                request.ClientCertificates.Add(selectedCertificate);

                this.txtWebserviceCetificateChain.Text = "Carregando...";
                this.txtWebserviceCetificateChain.Refresh();

                request.ServerCertificateValidationCallback += delegate (Object sender, X509Certificate callbackCertificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    // install true means every chain element is imported during the handshake
                    // itself.
                    CallbackResolveWebserviceCertificates(serviceUrl, chain, true, out chainText);
                    this.txtWebserviceCetificateChain.Text = chainText;

                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                try
                {
                    var response = request.GetResponse();
                    response.Close();
                }
                catch (Exception ex)
                {
                    //*** ESPERA ERRO NA PÁGINA, POIS TODO O HANDSHAKE JÁ FOI REALIZADO E OS CERTIFICADOS JÁ PODEM SER LISTADOS ***//
                    LogError(string.Format("Erro ignorado ao realizar o request para listar os certificados do webservice -- url: {0} -- Error: {1}", serviceUrl, ex.Message), ex);
                }

            }
            catch (Exception ex)
            {
                LogError(string.Format("Erro ao listar os certificados do webservice -- {0}", ex.Message), ex);
                UtilsTestaCertificado.ShowMessageBoxError(this, string.Format("Erro ao listar os certificados do webservice -- {0}", ex.Message));
            }
        }

        /// <summary>
        /// Lists each chain element. When install is true, issuers (index &gt; 0) go into
        /// LocalMachine Root and the server certificate (index 0) into LocalMachine My. success
        /// turns false on any import error, missing CA file or failed Verify. Errors are logged
        /// rather than thrown, and chainText is set in every case.
        /// </summary>
        private bool CallbackResolveWebserviceCertificates(string url, X509Chain chain, bool install, out string chainText)
        {
            bool success = true;
            CertificateInfo info = null;
            var sb = new StringBuilder();

            try
            {
                // True only when every status flag is NoError; an empty status array also yields
                // true.
                bool chainValid = chain.ChainStatus.All(s => s.Status == X509ChainStatusFlags.NoError);

                //*** O ÚLTIMO CERTIFICADO DESSA LISTA É QUE O CERTIFICADO DO SERVIDOR ***//
                for (int i = chain.ChainElements.Count - 1; i >= 0; i--)
                {
                    var eleCert = chain.ChainElements[i].Certificate;

                    info = new CertificateInfo(eleCert);
                    sb.AppendFormat(string.Format("Cadeia [{0}] -- {1} -- Verifiy: {2}\r\n", i, info.ShortInfo, eleCert.Verify()));

                    if (install == false)
                        continue;

                    if (i > 0)
                    {
                        try
                        {
                            // A valid chain is installed as received. Otherwise an issuer is
                            // installed only from a matching file in the local CA folder.
                            if (chainValid == true)
                            {
                                ImportCertificate(eleCert, StoreLocation.LocalMachine, StoreName.Root);
                            }
                            else
                            {
                                var pathCA = UtilsTestaCertificado.GetPathCertificatesCA();
                                var pathRoot = FindPathRootCertificate(eleCert.Thumbprint, pathCA);
                                if (string.IsNullOrEmpty(pathRoot) == true)
                                {
                                    Log(string.Format("ValidateWebserviceCertificates -- Cadeia do servidor não validada e certificado não encontrado na pasta de certificados raiz ({0}) -- url: {1} -- Subject: {2} -- Thumbprint: {3}", pathCA, url, eleCert.SubjectName.Name, eleCert.Thumbprint));
                                    success = false;
                                    // Skips both the install and the Verify for this issuer.
                                    continue;
                                }

                                ImportCertificate(pathRoot, StoreLocation.LocalMachine, StoreName.Root);
                            }
                            // Verify runs after the import, so it sees any roots installed earlier
                            // in this loop.
                            if (eleCert.Verify() == false)
                                success = false;
                        }
                        catch (Exception ex)
                        {
                            Log(string.Format("ValidateWebserviceCertificates -- Erro ao importar o certificado raiz -- url: {0} -- Subject: {1} -- Thumbprint: {2} -- {3}", url, eleCert.SubjectName.Name, eleCert.Thumbprint, ex.Message));
                            success = false;
                        }
                    }
                    else
                    {
                        try
                        {
                            ImportCertificate(eleCert, StoreLocation.LocalMachine, StoreName.My);
                            if (eleCert.Verify() == false)
                                success = false;
                        }
                        catch (Exception ex)
                        {
                            Log(string.Format("ValidateWebserviceCertificates -- Erro ao importar o certificado do site -- url: {0} -- Subject: {1} -- Thumbprint: {2} -- {3}", url, eleCert.SubjectName.Name, eleCert.Thumbprint, ex.Message));
                            success = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Keeps the chain text built so far; success keeps whatever value it had reached.
                Log(string.Format("ValidateWebserviceCertificates -- Erro ao realizar o request -- url: {0} -- Error: {1}", url, ex.Message));
            }

            chainText = sb.ToString();
            return success;
        }

        /// <summary>
        /// Picks the first endpoint whose state, model name and version match the combos
        /// case-insensitively. Clearing the server chain text keeps it from describing a previous
        /// endpoint.
        /// </summary>
        private void ServiceChanged()
        {
            this.txtWebserviceCetificateChain.Text = string.Empty;
            webserviceInfo = WebServiceInfo.List().Where(a => a.State.Equals(cboState.Text, StringComparison.CurrentCultureIgnoreCase) == true
                                                            && a.InvoiceModel.ToString().Equals(cboInvoiceModel.Text, StringComparison.CurrentCultureIgnoreCase) == true
                                                            && a.Version.Equals(cboInvoiceVersion.Text, StringComparison.CurrentCultureIgnoreCase) == true).FirstOrDefault();
            // An empty URL box means no match; the test and list buttons then report the missing
            // URL.
            this.txtWebserviceUrl.Text = (webserviceInfo != null ? webserviceInfo.SendUrl : string.Empty);
        }

        #region Log

        /// <summary>
        /// Adds the error marker and passes the exception on, so its full message text is written.
        /// </summary>
        private void LogError(string message, Exception exception = null, string additionalInfo = null)
        {
            BaseLog(string.Format("(!) ERROR: {0}", message), exception, additionalInfo);
        }

        private void Log(string message, string additionalInfo = null)
        {
            BaseLog(message, null, additionalInfo);
        }

        /// <summary>
        /// Formats a block with a timestamp, the message, an optional exception and extra info,
        /// then appends it to txtLog and to the session file. An empty message falls back to the
        /// exception's message. Any failure inside, file I/O included, is swallowed, so BaseLog
        /// itself does not throw.
        /// </summary>
        private void BaseLog(string message, Exception exception = null, string additionalInformation = null)
        {
            try
            {
                var messageBuilder = new StringBuilder();
                if (string.IsNullOrEmpty(message) == true)
                    message = exception.Message;

                // The millisecond timestamp orders entries written within the same second.
                messageBuilder.AppendFormat("* LOG: {0}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                messageBuilder.AppendFormat("- Message: {0}\r\n", message);
                if (exception != null)
                {
                    messageBuilder.AppendFormat("- Exception:\r\n{0}\r\n", exception.GetFullExceptionMessage());
                }
                if (string.IsNullOrEmpty(additionalInformation) == false)
                {
                    messageBuilder.AppendFormat("- Additional Information:\r\n{0}\r\n", additionalInformation);
                }
                messageBuilder.Append("----------------------------------------------------------------------------\r\n");

                string logMessage = messageBuilder.ToString();
                // The on-screen copy gets an extra blank line that the file copy lacks.
                this.txtLog.AppendText(logMessage + "\r\n");

                FileInfo file = new FileInfo(logPath);
                // Creates the log folder on the first write.
                if (file.Directory.Exists == false)
                    file.Directory.Create();

                //*** GRAVA O LOG NO ARQUIVO ***//
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    // The writer is opened in append mode for each entry and disposed right after,
                    // so no file handle stays open between entries.
                    sw.Write(logMessage);
                    sw.Close();
                }
            }
            catch
            {
                //*** ENGOLE QUALQUER ERRO NA GRAVAÇÃO DE LOG ***//
            }
        }

        #endregion

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It is also the place where each button and combo is wired to the
        /// handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlCertificateType = new System.Windows.Forms.GroupBox();
            this.radTypeA3 = new System.Windows.Forms.RadioButton();
            this.btnSelectCertificate = new System.Windows.Forms.Button();
            this.radTypeCer = new System.Windows.Forms.RadioButton();
            this.radTypeA1 = new System.Windows.Forms.RadioButton();
            this.pnlSelectedCertficate = new System.Windows.Forms.GroupBox();
            this.pnlConnectionTest = new System.Windows.Forms.GroupBox();
            this.txtWebserviceCetificateChain = new System.Windows.Forms.TextBox();
            this.btnInstallWebserviceCertificates = new System.Windows.Forms.Button();
            this.btnListWebserviceCertificates = new System.Windows.Forms.Button();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cboState = new System.Windows.Forms.ComboBox();
            this.btnInstallRootCertificates = new System.Windows.Forms.Button();
            this.btnInstallCertificate = new System.Windows.Forms.Button();
            this.btnLoadCertificateChain = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtCetificateChain = new System.Windows.Forms.TextBox();
            this.cboCertificateStoreName = new System.Windows.Forms.ComboBox();
            this.lblName = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.cboInvoiceModel = new System.Windows.Forms.ComboBox();
            this.lblInvoiceModel = new System.Windows.Forms.Label();
            this.cboProtocol = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtWebserviceUrl = new System.Windows.Forms.TextBox();
            this.cboInvoiceVersion = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlCertificateType.SuspendLayout();
            this.pnlSelectedCertficate.SuspendLayout();
            this.pnlConnectionTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.BackColor = System.Drawing.Color.Turquoise;
            this.panel1.Location = new System.Drawing.Point(1, 68);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(834, 7);
            this.panel1.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(835, 68);
            this.panel2.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 14);
            this.label1.TabIndex = 5;
            this.label1.Text = "RalsaZo Testa Certificado";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.pictureBox1.Image = global::RalsaZo.TestaCertificado.Properties.Resources.logo_ralsazo_128x49;
            this.pictureBox1.Location = new System.Drawing.Point(680, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(131, 51);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // pnlCertificateType
            // 
            this.pnlCertificateType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCertificateType.Controls.Add(this.radTypeA3);
            this.pnlCertificateType.Controls.Add(this.btnSelectCertificate);
            this.pnlCertificateType.Controls.Add(this.radTypeCer);
            this.pnlCertificateType.Controls.Add(this.radTypeA1);
            this.pnlCertificateType.Location = new System.Drawing.Point(15, 84);
            this.pnlCertificateType.Name = "pnlCertificateType";
            this.pnlCertificateType.Size = new System.Drawing.Size(796, 56);
            this.pnlCertificateType.TabIndex = 9;
            this.pnlCertificateType.TabStop = false;
            this.pnlCertificateType.Text = "Tipo de certificado";
            // 
            // radTypeA3
            // 
            this.radTypeA3.AutoSize = true;
            this.radTypeA3.Checked = true;
            this.radTypeA3.Location = new System.Drawing.Point(24, 25);
            this.radTypeA3.Name = "radTypeA3";
            this.radTypeA3.Size = new System.Drawing.Size(78, 17);
            this.radTypeA3.TabIndex = 7;
            this.radTypeA3.TabStop = true;
            this.radTypeA3.Text = "A3 (Token)";
            this.radTypeA3.UseVisualStyleBackColor = true;
            // 
            // btnSelectCertificate
            // 
            this.btnSelectCertificate.Location = new System.Drawing.Point(370, 16);
            this.btnSelectCertificate.Name = "btnSelectCertificate";
            this.btnSelectCertificate.Size = new System.Drawing.Size(142, 34);
            this.btnSelectCertificate.TabIndex = 6;
            this.btnSelectCertificate.Text = "Selecionar certificado...";
            this.btnSelectCertificate.UseVisualStyleBackColor = true;
            this.btnSelectCertificate.Click += new System.EventHandler(this.btnSelectCertificate_Click);
            // 
            // radTypeCer
            // 
            this.radTypeCer.AutoSize = true;
            this.radTypeCer.Location = new System.Drawing.Point(225, 25);
            this.radTypeCer.Name = "radTypeCer";
            this.radTypeCer.Size = new System.Drawing.Size(115, 17);
            this.radTypeCer.TabIndex = 7;
            this.radTypeCer.Text = "Arquivo .cer ou .crt";
            this.radTypeCer.UseVisualStyleBackColor = true;
            // 
            // radTypeA1
            // 
            this.radTypeA1.AutoSize = true;
            this.radTypeA1.Location = new System.Drawing.Point(124, 25);
            this.radTypeA1.Name = "radTypeA1";
            this.radTypeA1.Size = new System.Drawing.Size(83, 17);
            this.radTypeA1.TabIndex = 7;
            this.radTypeA1.Text = "A1 (Arquivo)";
            this.radTypeA1.UseVisualStyleBackColor = true;
            // 
            // pnlSelectedCertficate
            // 
            this.pnlSelectedCertficate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelectedCertficate.Controls.Add(this.pnlConnectionTest);
            this.pnlSelectedCertficate.Controls.Add(this.btnInstallRootCertificates);
            this.pnlSelectedCertficate.Controls.Add(this.btnInstallCertificate);
            this.pnlSelectedCertficate.Controls.Add(this.btnLoadCertificateChain);
            this.pnlSelectedCertficate.Controls.Add(this.label3);
            this.pnlSelectedCertficate.Controls.Add(this.txtCetificateChain);
            this.pnlSelectedCertficate.Controls.Add(this.cboCertificateStoreName);
            this.pnlSelectedCertficate.Controls.Add(this.lblName);
            this.pnlSelectedCertficate.Controls.Add(this.pictureBox2);
            this.pnlSelectedCertficate.Location = new System.Drawing.Point(15, 144);
            this.pnlSelectedCertficate.Name = "pnlSelectedCertficate";
            this.pnlSelectedCertficate.Size = new System.Drawing.Size(797, 415);
            this.pnlSelectedCertficate.TabIndex = 8;
            this.pnlSelectedCertficate.TabStop = false;
            this.pnlSelectedCertficate.Text = "Certificado";
            // 
            // pnlConnectionTest
            // 
            this.pnlConnectionTest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.pnlConnectionTest.Controls.Add(this.txtWebserviceUrl);
            this.pnlConnectionTest.Controls.Add(this.label5);
            this.pnlConnectionTest.Controls.Add(this.txtWebserviceCetificateChain);
            this.pnlConnectionTest.Controls.Add(this.btnInstallWebserviceCertificates);
            this.pnlConnectionTest.Controls.Add(this.btnListWebserviceCertificates);
            this.pnlConnectionTest.Controls.Add(this.btnTestConnection);
            this.pnlConnectionTest.Controls.Add(this.label4);
            this.pnlConnectionTest.Controls.Add(this.label6);
            this.pnlConnectionTest.Controls.Add(this.lblInvoiceModel);
            this.pnlConnectionTest.Controls.Add(this.cboProtocol);
            this.pnlConnectionTest.Controls.Add(this.label2);
            this.pnlConnectionTest.Controls.Add(this.cboInvoiceVersion);
            this.pnlConnectionTest.Controls.Add(this.cboInvoiceModel);
            this.pnlConnectionTest.Controls.Add(this.cboState);
            this.pnlConnectionTest.Location = new System.Drawing.Point(56, 198);
            this.pnlConnectionTest.Name = "pnlConnectionTest";
            this.pnlConnectionTest.Size = new System.Drawing.Size(735, 211);
            this.pnlConnectionTest.TabIndex = 14;
            this.pnlConnectionTest.TabStop = false;
            this.pnlConnectionTest.Text = "Webservice";
            // 
            // txtWebserviceCetificateChain
            // 
            this.txtWebserviceCetificateChain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWebserviceCetificateChain.Location = new System.Drawing.Point(42, 127);
            this.txtWebserviceCetificateChain.Multiline = true;
            this.txtWebserviceCetificateChain.Name = "txtWebserviceCetificateChain";
            this.txtWebserviceCetificateChain.ReadOnly = true;
            this.txtWebserviceCetificateChain.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtWebserviceCetificateChain.Size = new System.Drawing.Size(674, 71);
            this.txtWebserviceCetificateChain.TabIndex = 16;
            this.txtWebserviceCetificateChain.WordWrap = false;
            // 
            // btnInstallWebserviceCertificates
            // 
            this.btnInstallWebserviceCertificates.Location = new System.Drawing.Point(330, 82);
            this.btnInstallWebserviceCertificates.Name = "btnInstallWebserviceCertificates";
            this.btnInstallWebserviceCertificates.Size = new System.Drawing.Size(110, 36);
            this.btnInstallWebserviceCertificates.TabIndex = 15;
            this.btnInstallWebserviceCertificates.Text = "Instala certificados";
            this.btnInstallWebserviceCertificates.UseVisualStyleBackColor = true;
            this.btnInstallWebserviceCertificates.Click += new System.EventHandler(this.btnInstallWebserviceCertificates_Click);
            // 
            // btnListWebserviceCertificates
            // 
            this.btnListWebserviceCertificates.Location = new System.Drawing.Point(214, 82);
            this.btnListWebserviceCertificates.Name = "btnListWebserviceCertificates";
            this.btnListWebserviceCertificates.Size = new System.Drawing.Size(110, 36);
            this.btnListWebserviceCertificates.TabIndex = 15;
            this.btnListWebserviceCertificates.Text = "Exibe certificados";
            this.btnListWebserviceCertificates.UseVisualStyleBackColor = true;
            this.btnListWebserviceCertificates.Click += new System.EventHandler(this.btnListWebserviceCertificates_Click);
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(42, 82);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(110, 36);
            this.btnTestConnection.TabIndex = 15;
            this.btnTestConnection.Text = "Testa conexão";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(21, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "UF";
            // 
            // cboState
            // 
            this.cboState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboState.FormattingEnabled = true;
            this.cboState.Location = new System.Drawing.Point(42, 24);
            this.cboState.Name = "cboState";
            this.cboState.Size = new System.Drawing.Size(65, 21);
            this.cboState.TabIndex = 13;
            this.cboState.SelectedIndexChanged += new System.EventHandler(this.cboState_SelectedIndexChanged);
            // 
            // btnInstallRootCertificates
            // 
            this.btnInstallRootCertificates.Location = new System.Drawing.Point(153, 155);
            this.btnInstallRootCertificates.Name = "btnInstallRootCertificates";
            this.btnInstallRootCertificates.Size = new System.Drawing.Size(155, 34);
            this.btnInstallRootCertificates.TabIndex = 12;
            this.btnInstallRootCertificates.Text = "Instalar certificados raiz";
            this.btnInstallRootCertificates.UseVisualStyleBackColor = true;
            this.btnInstallRootCertificates.Click += new System.EventHandler(this.btnInstallRootCertificates_Click);
            // 
            // btnInstallCertificate
            // 
            this.btnInstallCertificate.Location = new System.Drawing.Point(340, 155);
            this.btnInstallCertificate.Name = "btnInstallCertificate";
            this.btnInstallCertificate.Size = new System.Drawing.Size(135, 34);
            this.btnInstallCertificate.TabIndex = 12;
            this.btnInstallCertificate.Text = "Instalar certificado";
            this.btnInstallCertificate.UseVisualStyleBackColor = true;
            this.btnInstallCertificate.Click += new System.EventHandler(this.btnInstallCertificate_Click);
            // 
            // btnLoadCertificateChain
            // 
            this.btnLoadCertificateChain.Location = new System.Drawing.Point(56, 155);
            this.btnLoadCertificateChain.Name = "btnLoadCertificateChain";
            this.btnLoadCertificateChain.Size = new System.Drawing.Size(91, 34);
            this.btnLoadCertificateChain.TabIndex = 12;
            this.btnLoadCertificateChain.Text = "Recarregar";
            this.btnLoadCertificateChain.UseVisualStyleBackColor = true;
            this.btnLoadCertificateChain.Click += new System.EventHandler(this.btnLoadCertificateChain_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(478, 152);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Local";
            // 
            // txtCetificateChain
            // 
            this.txtCetificateChain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCetificateChain.Location = new System.Drawing.Point(56, 38);
            this.txtCetificateChain.Multiline = true;
            this.txtCetificateChain.Name = "txtCetificateChain";
            this.txtCetificateChain.ReadOnly = true;
            this.txtCetificateChain.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtCetificateChain.Size = new System.Drawing.Size(724, 109);
            this.txtCetificateChain.TabIndex = 11;
            this.txtCetificateChain.WordWrap = false;
            // 
            // cboCertificateStoreName
            // 
            this.cboCertificateStoreName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCertificateStoreName.FormattingEnabled = true;
            this.cboCertificateStoreName.Location = new System.Drawing.Point(481, 168);
            this.cboCertificateStoreName.Name = "cboCertificateStoreName";
            this.cboCertificateStoreName.Size = new System.Drawing.Size(91, 21);
            this.cboCertificateStoreName.TabIndex = 13;
            this.cboCertificateStoreName.SelectedIndexChanged += new System.EventHandler(this.cboState_SelectedIndexChanged);
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.Location = new System.Drawing.Point(53, 18);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(738, 16);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "[name]";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::RalsaZo.TestaCertificado.Properties.Resources.certificate;
            this.pictureBox2.Location = new System.Drawing.Point(6, 19);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(39, 32);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(15, 565);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(796, 168);
            this.txtLog.TabIndex = 11;
            this.txtLog.WordWrap = false;
            // 
            // cboInvoiceModel
            // 
            this.cboInvoiceModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboInvoiceModel.FormattingEnabled = true;
            this.cboInvoiceModel.Location = new System.Drawing.Point(160, 24);
            this.cboInvoiceModel.Name = "cboInvoiceModel";
            this.cboInvoiceModel.Size = new System.Drawing.Size(80, 21);
            this.cboInvoiceModel.TabIndex = 13;
            this.cboInvoiceModel.SelectedIndexChanged += new System.EventHandler(this.cboInvoiceModel_SelectedIndexChanged);
            // 
            // lblInvoiceModel
            // 
            this.lblInvoiceModel.AutoSize = true;
            this.lblInvoiceModel.Location = new System.Drawing.Point(113, 28);
            this.lblInvoiceModel.Name = "lblInvoiceModel";
            this.lblInvoiceModel.Size = new System.Drawing.Size(42, 13);
            this.lblInvoiceModel.TabIndex = 14;
            this.lblInvoiceModel.Text = "Modelo";
            // 
            // cboProtocol
            // 
            this.cboProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProtocol.FormattingEnabled = true;
            this.cboProtocol.Location = new System.Drawing.Point(441, 24);
            this.cboProtocol.Name = "cboProtocol";
            this.cboProtocol.Size = new System.Drawing.Size(151, 21);
            this.cboProtocol.TabIndex = 13;
            this.cboProtocol.SelectedIndexChanged += new System.EventHandler(this.cboProtocol_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(385, 28);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Protocolo";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 59);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(20, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "Url";
            // 
            // txtWebserviceUrl
            // 
            this.txtWebserviceUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWebserviceUrl.Location = new System.Drawing.Point(42, 56);
            this.txtWebserviceUrl.Name = "txtWebserviceUrl";
            this.txtWebserviceUrl.ReadOnly = true;
            this.txtWebserviceUrl.Size = new System.Drawing.Size(674, 20);
            this.txtWebserviceUrl.TabIndex = 18;
            // 
            // cboInvoiceVersion
            // 
            this.cboInvoiceVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboInvoiceVersion.FormattingEnabled = true;
            this.cboInvoiceVersion.Location = new System.Drawing.Point(295, 24);
            this.cboInvoiceVersion.Name = "cboInvoiceVersion";
            this.cboInvoiceVersion.Size = new System.Drawing.Size(80, 21);
            this.cboInvoiceVersion.TabIndex = 13;
            this.cboInvoiceVersion.SelectedIndexChanged += new System.EventHandler(this.cboInvoiceVersion_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(251, 28);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 14;
            this.label6.Text = "Versão";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(832, 753);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.pnlSelectedCertficate);
            this.Controls.Add(this.pnlCertificateType);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RalsaZo Testa Certificado";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlCertificateType.ResumeLayout(false);
            this.pnlCertificateType.PerformLayout();
            this.pnlSelectedCertficate.ResumeLayout(false);
            this.pnlSelectedCertficate.PerformLayout();
            this.pnlConnectionTest.ResumeLayout(false);
            this.pnlConnectionTest.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Panel panel1;
        private Panel panel2;
        private Label label1;
        private PictureBox pictureBox1;
        private GroupBox pnlCertificateType;
        private GroupBox pnlSelectedCertficate;
        private Label lblName;
        private PictureBox pictureBox2;
        /// <summary>
        /// Checked by default, so A3 is the initial type unless the debugger branch in
        /// MainForm_Load switches to A1.
        /// </summary>
        private RadioButton radTypeA3;
        private Button btnSelectCertificate;
        private RadioButton radTypeA1;
        /// <summary>
        /// Receives every log block, mirroring the session file.
        /// </summary>
        private TextBox txtLog;
        /// <summary>
        /// Holds the text from LoadCertificateChain and is cleared on each new selection.
        /// </summary>
        private TextBox txtCetificateChain;
        private Button btnInstallRootCertificates;
        private Button btnLoadCertificateChain;
        private RadioButton radTypeCer;
        private Button btnInstallCertificate;
        /// <summary>
        /// Nested inside pnlSelectedCertficate, so hiding that panel hides the webservice actions
        /// too.
        /// </summary>
        private GroupBox pnlConnectionTest;
        private Label label2;
        private ComboBox cboState;
        private Button btnTestConnection;
        private Button btnListWebserviceCertificates;
        /// <summary>
        /// Written by both webservice certificate actions and cleared by ServiceChanged.
        /// </summary>
        private TextBox txtWebserviceCetificateChain;
        private Button btnInstallWebserviceCertificates;
        private Label label3;
        /// <summary>
        /// Its SelectedIndexChanged is wired to cboState_SelectedIndexChanged, so changing the
        /// store also runs ServiceChanged; the store itself is read only in InstallCertificate.
        /// </summary>
        private ComboBox cboCertificateStoreName;
        private Label label4;
        private Label lblInvoiceModel;
        private ComboBox cboProtocol;
        private ComboBox cboInvoiceModel;
        private TextBox txtWebserviceUrl;
        private Label label5;
        private Label label6;
        private ComboBox cboInvoiceVersion;
        #endregion Designer
    }
}
