/*
 * Runs the application from a form that is never shown, whose tray icon offers opening the ERP in
 * a browser and exiting. Once the message loop is running, it configures the firewall, starts the
 * main service on localhost and, when enabled, the local server on the configured IP, both through
 * StartServiceHost. Each host's start is checked asynchronously, and the outcome is kept in
 * mainServiceStatus or localServerSituation. The form registers itself with UtilsDesktop, and its
 * public methods restart or disable the local server and record the start event.
 */
using CyraRel.Models;
using CyraRel.Utils;
using RalsaZo.Library.WCF;
using RalsaZo.Models.CyraRel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Janela principal (oculta): ícone na bandeja do sistema, serviço do aplicativo e servidor local
    /// </summary>
    public partial class MainForm : Form
    {
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
        private NotifyIcon notifyIcon;
        private TransferServiceHost mainServiceHost;
        private TransferServiceHost localServerHost;
        /// <summary>
        /// Stays Starting until the asynchronous check reports Running or ErrorCheckService; it
        /// becomes ErrorStartService when creating or starting the host throws.
        /// </summary>
        private MainServiceStatus mainServiceStatus = MainServiceStatus.NotInitialized;
        /// <summary>
        /// Replaced by a new object on every change rather than mutated, so a reader always gets a
        /// matching status and message.
        /// </summary>
        private LocalServerSituation localServerSituation = new LocalServerSituation(LocalServerStatus.NotInitialized, null);
        /// <summary>
        /// Limits SaveEventApplicationStarted to one successful save per run; it is cleared again
        /// when the save fails.
        /// </summary>
        private bool applicationStartedSaved;
        private bool autoStart;
        private bool updated;

        /// <summary>
        /// Hospeda o serviço CyraRel.Service.Message no host informado (MainForm.Service.cs)
        /// </summary>
        partial void StartServiceHost(TransferServiceHost serviceHost);

        public MainForm(bool autoStart, bool updated)
        {
            this.autoStart = autoStart;
            this.updated = updated;

            this.Text = appGlobalConfiguration.APPLICATION_TITLE;
            this.Icon = appGlobalConfiguration.APP_ICO;
            this.ShowInTaskbar = false;
            this.WindowState = FormWindowState.Minimized;

            var contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add(appGlobalConfiguration.MESSAGE_OPEN_MY_ERP, null, (sender, e) => OpenMyErp());
            contextMenu.Items.Add("Sair", null, (sender, e) => ExitApplication());

            // The icon is configured here but stays hidden until StartApplication sets it visible.
            this.notifyIcon = new NotifyIcon();
            this.notifyIcon.Icon = appGlobalConfiguration.APP_ICO;
            this.notifyIcon.Text = appGlobalConfiguration.MESSAGE_OPEN_MY_ERP;
            this.notifyIcon.ContextMenuStrip = contextMenu;
            this.notifyIcon.DoubleClick += (sender, e) => OpenMyErp();

            UtilsDesktop.SetMainFormInstance(this);
        }

        /// <summary>
        /// A janela nunca é exibida; ao criar o handle inicia os serviços dentro do loop de mensagens
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // Application.Run makes the form visible, which lands here. The first call creates the
            // handle so BeginInvoke has a window to post to, and StartApplication runs once the
            // message loop starts pumping.
            if (!IsHandleCreated)
            {
                CreateHandle();
                BeginInvoke(new Action(StartApplication));
            }

            // Always passes false, so the window never appears whatever value was requested.
            base.SetVisibleCore(false);
        }

        private void StartApplication()
        {
            notifyIcon.Visible = true;

            Log.WriteInformation($"{appGlobalConfiguration.APPLICATION_TITLE} v{UtilsDesktop.GetAppVersion(true)} iniciado{(autoStart ? " com o Windows" : string.Empty)}", System.Reflection.MethodBase.GetCurrentMethod());

            try
            {
                // A firewall failure is only logged, and the services are started anyway.
                UtilsFirewall.ConfigureCyraRel();
            }
            catch (Exception ex)
            {
                Log.WriteError($"Erro ao configurar o Firewall do Windows -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod());
            }

            StartMainService();

            if (UtilsDesktop.LocalServerEnabled)
                StartLocalServer();

            // After an update, a balloon with a 5000 ms timeout shows the new version.
            if (updated)
                notifyIcon.ShowBalloonTip(5000, appGlobalConfiguration.APPLICATION_TITLE, $"Atualizado para a versão {UtilsDesktop.GetAppVersion(false)}", ToolTipIcon.Info);
        }

        private void StartMainService()
        {
            mainServiceStatus = MainServiceStatus.Starting;
            try
            {
                mainServiceHost = new TransferServiceHost("localhost", UtilsConfiguration.ServicePort, false, "Message");
                StartServiceHost(mainServiceHost);

                // Subscribed before CheckServiceAsync is called, so the completion of this check
                // is not missed.
                mainServiceHost.CheckServiceCompleted += (success, result, exception) =>
                {
                    mainServiceStatus = success ? MainServiceStatus.Running : MainServiceStatus.ErrorCheckService;
                    if (!success)
                        Log.WriteError($"Erro na verificação do serviço -- {exception?.Message}", exception, System.Reflection.MethodBase.GetCurrentMethod(), mainServiceHost.Url);
                };
                // The check targets the host URL plus /Test. Success sets Running, while failure
                // sets ErrorCheckService and logs the error with the URL.
                mainServiceHost.CheckServiceAsync(mainServiceHost.Url + "/Test");
            }
            catch (Exception ex)
            {
                mainServiceStatus = MainServiceStatus.ErrorStartService;
                Log.WriteError($"Erro ao iniciar o serviço na porta {UtilsConfiguration.ServicePort} -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Inicia (ou reinicia) o servidor local no IP e porta configurados
        /// </summary>
        public void StartLocalServer()
        {
            // Any previous host is stopped first, so calling this again restarts the server with
            // the current configuration.
            StopLocalServer();

            var localServerIp = UtilsConfiguration.LocalServerIp;
            var localServerPort = UtilsConfiguration.LocalServerPort;
            // An empty IP means the server is not configured, so no host is created.
            if (string.IsNullOrEmpty(localServerIp))
            {
                localServerSituation = new LocalServerSituation(LocalServerStatus.NotConfigured, "Servidor local não configurado");
                return;
            }

            // The configured IP must be one of this machine's addresses; otherwise ErrorIP is
            // recorded and no host is created.
            if (!RalsaZo.Library.Net.Util.GetIPAddressList(true, false, false).Contains(localServerIp))
            {
                localServerSituation = new LocalServerSituation(LocalServerStatus.ErrorIP, $"O IP {localServerIp} não pertence a este computador");
                return;
            }

            localServerSituation = new LocalServerSituation(LocalServerStatus.Starting, null);
            try
            {
                localServerHost = new TransferServiceHost(localServerIp, localServerPort, false, "Message");
                StartServiceHost(localServerHost);

                // The host is captured in a local so the callback can tell whether it still is the
                // current server.
                var host = localServerHost;
                host.CheckServiceCompleted += (success, result, exception) =>
                {
                    // A check that finishes after a stop or restart is ignored, because
                    // StopLocalServer nulls localServerHost and StartLocalServer replaces it.
                    // Example: after two quick starts, the first host's late callback sees host !=
                    // localServerHost and returns without overwriting the newer situation.
                    if (host != localServerHost)
                        return;

                    localServerSituation = success
                        ? new LocalServerSituation(LocalServerStatus.Running, $"Servidor local em {host.Url}")
                        : new LocalServerSituation(LocalServerStatus.ErrorCheckService, $"Erro na verificação do servidor local {host.Url} -- {exception?.Message}");
                };
                host.CheckServiceAsync(host.Url + "/Test");
            }
            catch (Exception ex)
            {
                // The message is stored in the situation and also logged with the exception.
                localServerSituation = new LocalServerSituation(LocalServerStatus.ErrorStartService, $"Erro ao iniciar o servidor local em {localServerIp}:{localServerPort} -- {ex.Message}");
                Log.WriteError(localServerSituation.Message, ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void StopLocalServer()
        {
            // Does nothing when no host exists; otherwise it stops the host and forgets it.
            if (localServerHost != null)
            {
                localServerHost.Stop();
                localServerHost = null;
            }
        }

        public LocalServerSituation GetLocalServerSituation()
        {
            return localServerSituation;
        }

        /// <summary>
        /// Para o servidor local; removeConfiguration apaga o IP configurado (desabilita)
        /// </summary>
        public void DisableLocalServer(bool removeConfiguration)
        {
            StopLocalServer();

            // Clearing the IP makes the next StartLocalServer end as NotConfigured.
            if (removeConfiguration)
                UtilsConfiguration.LocalServerIp = null;

            // Recorded as NotConfigured in both cases, even when the IP is kept.
            localServerSituation = new LocalServerSituation(LocalServerStatus.NotConfigured, "Servidor local desabilitado");
        }

        /// <summary>
        /// Grava no ERP o evento de início do aplicativo, uma vez por execução, assim que houver autorização
        /// </summary>
        public void SaveEventApplicationStarted()
        {
            if (applicationStartedSaved)
                return;
            // The flag is set before the background save, so repeat calls during the save do not
            // send a second event.
            applicationStartedSaved = true;

            // Takes the first address in the library's list, or null when the list is empty.
            var ip = RalsaZo.Library.Net.Util.GetIPAddressList(true, true, true).FirstOrDefault();
            // LastExecutionVersion and LastExecutionDate are read before the save, so the event
            // carries the previous run's values.
            var desktopLog = new DesktopLog(
                UtilsConfiguration.InstallID,
                DateTime.Now,
                (int)DesktopLogTypes.ApplicationStarted,
                UtilsDesktop.GetAppVersion(true),
                UtilsConfiguration.LastExecutionVersion,
                UtilsConfiguration.LastExecutionDate,
                ip,
                UtilsConfiguration.DesktopClientID,
                Environment.OSVersion.VersionString,
                Environment.MachineName,
                true);
            var parameter = new SaveDesktopLogParameter(UtilsConfiguration.InstallID, UtilsConfiguration.Authorization, desktopLog);

            // The API call runs on a thread-pool task, so the caller does not wait for it.
            Task.Run(() =>
            {
                try
                {
                    UtilsApiErp.SaveDesktopLog(parameter);
                    // The last-execution values move to this run's date and version only after a
                    // successful save.
                    UtilsConfiguration.LastExecutionDate = desktopLog.Date;
                    UtilsConfiguration.LastExecutionVersion = desktopLog.Version;
                }
                catch
                {
                    // UtilsApiErp já gravou o erro no log; tenta de novo no próximo request autorizado
                    applicationStartedSaved = false;
                }
            });
        }

        private void OpenMyErp()
        {
            // Falls back to the application's default ERP domain when no installation domain is
            // configured.
            var domain = UtilsConfiguration.FullInstallationDomain;
            if (string.IsNullOrEmpty(domain))
                domain = appGlobalConfiguration.ERP_DOMAIN;

            try
            {
                System.Diagnostics.Process.Start(domain.StartsWith("http") ? domain : "https://" + domain);
            }
            catch (Exception ex)
            {
                Log.WriteError($"Erro ao abrir o ERP -- {ex.Message}", ex, System.Reflection.MethodBase.GetCurrentMethod(), domain);
            }
        }

        private void ExitApplication()
        {
            // Both hosts are stopped before the application exits.
            StopLocalServer();
            if (mainServiceHost != null)
                mainServiceHost.Stop();

            // Hidden before Application.Exit so the tray icon is removed.
            notifyIcon.Visible = false;
            Application.Exit();
        }
    }
}
