using CyraRel.Models;
using CyraRel.Utils;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace CyraRel
{
    /// <summary>
    /// Helpers of the desktop program: global configuration, version, request checks and message boxes
    /// </summary>
    public static partial class UtilsDesktop
    {
        /// <summary>
        /// This is created on the first call to GetAppGlobalConfiguration and then reused for the
        /// life of the process.
        /// </summary>
        private static AppGlobalConfiguration appGlobalConfiguration;
        private static MainForm mainFormInstance;

        public static AppGlobalConfiguration GetAppGlobalConfiguration()
        {
            if (appGlobalConfiguration == null)
                appGlobalConfiguration = new AppGlobalConfiguration();

            return appGlobalConfiguration;
        }

        public static MainForm GetMainFormInstance()
        {
            return mainFormInstance;
        }

        public static void SetMainFormInstance(MainForm mainForm)
        {
            mainFormInstance = mainForm;
        }

        /// <summary>
        /// Versão do aplicativo (full = 4 partes, senão 3 partes)
        /// </summary>
        public static string GetAppVersion(bool full)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return full ? version.ToString() : version.ToString(3);
        }

        /// <summary>
        /// Os parâmetros "installId", "installationDomain" e "fullInstallationDomain" são obrigatórios
        /// </summary>
        public static bool ValidateBaseRequest(BaseRequest request)
        {
            // An installId of 0 counts as missing, the same as a null or empty domain.
            return request != null
                && request.installId != 0
                && !string.IsNullOrEmpty(request.installationDomain)
                && !string.IsNullOrEmpty(request.fullInstallationDomain);
        }

        /// <summary>
        /// O servidor local está habilitado quando tem um IP configurado
        /// </summary>
        public static bool LocalServerEnabled
        {
            get { return !string.IsNullOrEmpty(UtilsConfiguration.LocalServerIp); }
        }

        /// <summary>
        /// Url da API do ERP (configuração "WebApiUrl" sobrepõe o endereço padrão)
        /// </summary>
        public static string GetWebApiUrl()
        {
            var configuration = GetAppGlobalConfiguration();
            // The two configuration parts are joined with nothing between them.
            var defaultUrl = $"https://{configuration.URL_API_ERP}{configuration.URL_MAIN_API_DOMAIN}";

            return RalsaZo.Library.Configuration.GetString("WebApiUrl", defaultUrl).TrimEnd('/');
        }

        public static void ShowCriticalError(IWin32Window owner, string message, Exception exception = null, MethodBase method = null)
        {
            Log.WriteError(message, exception, method);
            // Logs first, then shows a Stop icon. ShowMessageBoxError does the same with an Error
            // icon.
            MessageBox.Show(owner, message, GetAppGlobalConfiguration().APPLICATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        public static void ShowMessageBoxError(IWin32Window owner, string message, Exception exception = null, MethodBase method = null)
        {
            Log.WriteError(message, exception, method);
            MessageBox.Show(owner, message, GetAppGlobalConfiguration().APPLICATION_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool ShowQuestionOKCancel(IWin32Window owner, string message)
        {
            return MessageBox.Show(owner, message, GetAppGlobalConfiguration().APPLICATION_TITLE, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }
    }
}
