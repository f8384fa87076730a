using System;
using System.Drawing;
using System.Net.NetworkInformation;

namespace CyraRel.Models
{
    /// <summary>
    /// Global App Configuration
    /// </summary>
    public class AppGlobalConfiguration
    {
        /// <summary>
        /// Gets the application title.
        /// </summary>
        /// <value>
        /// The application title.
        /// </value>
        public string APPLICATION_TITLE { get; private set; }

        /// <summary>
        /// Icone do aplicativo ou empresa de marketing
        /// </summary>
        public Icon APP_ICO { get; private set; }

        /// <summary>
        /// Gets the application logo small.
        /// </summary>
        /// <value>
        /// The application logo small.
        /// </value>
        public Bitmap APP_LOGO_SMALL { get; private set; }

        /// <summary>
        /// Gets the application logo big.
        /// </summary>
        /// <value>
        /// The application logo big.
        /// </value>
        public Bitmap APP_LOGO_BIG { get; private set; }

        /// <summary>
        /// Gets the copyright.
        /// </summary>
        /// <value>
        /// The copyright.
        /// </value>
        public string COPYRIGHT { get; private set; }

        /// <summary>
        /// Site que será redirecionado ao ser clicado no logo do aplicativo
        /// </summary>
        public string URL_SITE { get; private set; }

        /// <summary>
        /// Dominio principal da API
        /// </summary>
        public string URL_MAIN_API_DOMAIN { get; private set; }

        /// <summary>
        /// Parametro de url da api do ERP
        /// </summary>
        public string URL_API_ERP { get; private set; }

        /// <summary>
        /// Parametro de url da api do Emissor Fiscal
        /// </summary>
        public string URL_API_INVOICE_ISSUER { get; private set; }

        /// <summary>
        /// Texto informativo que aparece nos emails na parte de marcação "Criado por"
        /// </summary>
        public string CREATED_BY { get; private set; }

        /// <summary>
        /// Email de suporte do software
        /// </summary>
        public string SUPPORT_EMAIL { get; private set; }

        /// <summary>
        /// Url de acesso ao site do ERP
        /// </summary>
        public string ERP_DOMAIN { get; private set; }

        /// <summary>
        /// Texto exibido no tooltip do ícone de sistema para acesso rápido ao site do ERP
        /// </summary>
        public string MESSAGE_OPEN_MY_ERP { get; private set; }

        /// <summary>
        /// Endereço na raiz do registro onde será colocado as configurações do software
        /// </summary>
        public string REGISTRY_ROOT_PATH { get; private set; }

        /// <summary>
        /// Id fonte de origem das requisições dos software para a API para dizer que ele é o responsavel pela movimentação dos dados
        /// </summary>
        public int SOURCE_ID { get; private set; }

        /// <summary>
        /// Get-only, so it can be assigned only in the constructor and cannot change afterwards.
        /// </summary>
        public string DOCUMENT_ALLOWED { get; }

        //******************* APP PARAMETERS ******************
        /// <summary>
        /// AppID da configuração de Firewall NETSH para liberação dos serviços de InvoiceIssuer e Local Server
        /// </summary>
        public string NETSH_APPID => "00a1d32c-68bd-4693-a872-14732372db13";
        /// <summary>
        /// Dominio principal do servidor
        /// </summary>
        public string CERTIFICATE_MAIN_HOST => "127.0.0.1";
        /// <summary>
        /// Ip primario aceito no reconhecimento do certificado
        /// </summary>
        public string CERTIFICATE_MAIN_IP => "0.0.0.0";
        /// <summary>
        /// Certificado para o probject base LocalServerDesktop
        /// </summary>
        public string CERTIFICATE_LOCALSERVER_CER1 => "cer1.cer";
        /// <summary>
        /// Certificado para o probject base LocalServerDesktop
        /// </summary>
        public string CERTIFICATE_LOCALSERVER_CER2 => "cer2.cer";
        /// <summary>
        /// Certificado para o probject base LocalServerDesktop
        /// </summary>
        public string CERTIFICATE_LOCALSERVER_CER3 => "cer3.cer";
        /// <summary>
        /// Certificado para o probject base LocalServerDesktop
        /// </summary>
        public string CERTIFICATE_LOCALSERVER_FILENAME => "LocalServerDesktop.pfx";
        /// <summary>
        /// Senha do certificado para o probject base LocalServerDesktop
        /// </summary>
        public string CERTIFICATE_LOCALSERVER_PASSWORD => "<LOCALSERVER_CERTIFICATE_PASSWORD>";
        /// <summary>
        /// Certificado para o probject base CyraRel
        /// </summary>
        public string CERTIFICATE_RALSAZO_NAME => "renteria25_26.pfx";
        /// <summary>
        /// Senha do certificado para o probject base CyraRel
        /// </summary>
        public string CERTIFICATE_RALSAZO_PASSWORD => "<APP_CERTIFICATE_PASSWORD>";
        /// <summary>
        /// Porta padrão que será reservada para o serviço do aplicativo
        /// </summary>
        public int SERVICE_DEFAULT_PORT => 9002;
        /// <summary>
        /// Portas alternativas a serem utilizadas caso a padrão estiver em uso
        /// </summary>
        public int[] SERVICE_DEFAULT_ALTERNATIVE_PORTS => new int[] { 10323, 11428 };
        /// <summary>
        /// Porta padrão que será reservada para o serviço do Local Server
        /// </summary>
        public int LOCAL_SERVER_DEFAULT_PORT => 9003;
        /// <summary>
        /// Portas alternativas a serem utilizadas caso a padrão estiver em uso
        /// </summary>
        public int[] LOCAL_SERVER_ALTERNATIVE_PORTS => new int[] { 10324, 11429 };
        /// <summary>
        /// Total de linhas máxima a serem exibidas nos 4 logs (eventos, erros, bug report e requests) para a visualização de debug
        /// </summary>
        public int MAX_DEBUG_ITENS => 50;
        /// <summary>
        /// Parametro a ser enviado ao executável para inicializar corretamente e continuar na bandeja do Windows
        /// </summary>
        public string PARAM_SYSTEM_START => "/autostart";
        /// <summary>
        /// Parametro a ser enviado ao executável após uma atualização
        /// </summary>
        public string PARAM_UPDATED => "/updated";
        /// <summary>
        /// Extração do pacote de atualização pode extrair na mesma pasta?
        /// </summary>
        /// <value>
        /// Nome da pasta de atualização
        /// </value>
        public string UPDATE_FOLDER => "Update";
        /// <summary>
        /// Extração do pacote unrar que extrair na mesma pasta?
        /// </summary>
        /// <value>
        /// Nome da pasta de pacote unrar
        /// </value>
        public string UNRAR_FOLDER => "Unrar";
        /// <summary>
        /// Nome do arquivo que é baixado do servidor contendo a versão com que consta a última atualização disponível.
        /// </summary>
        public string VERSION_FILE_NAME => "version.txt";
        /// <summary>
        /// Nome do arquivo do executável do software que irá executar a atualização do software.
        /// </summary>
        public string SOFTWARE_UPDATE_FILE_NAME => "software_update.exe";
        /// <summary>
        /// Server update path absolute
        /// </summary>
        public string URL_SERVER_UPDATE { get; private set; }

        /// <summary>
        /// Nome do arquivo que contem o pacote para atualização do software desktop
        /// </summary>
        public string UPDATE_FILE_NAME { get; private set; }

        /// <summary>
        /// Nome do arquivo do Setup/Instalador do software localizado no servidor
        /// </summary>
        public string SETUP_FILE_NAME { get; private set; }

        /// <summary>
        /// Gets the name of the sqlite file.
        /// </summary>
        /// <value>
        /// The name of the sqlite file.
        /// </value>
        public string SQLITE_FILE_NAME { get; private set; }

        /// <summary>
        /// Gets the sqlite password.
        /// </summary>
        /// <value>
        /// The sqlite password.
        /// </value>
        public string SQLITE_PASSWORD { get; private set; }
        //******************** ERROR MESSAGES ASSOCIATED WITH THE CODES OF ERP *********
        /// <summary>
        /// Mensagem de erro e orientação na utilização do software quando o email e/ou senha não for reconhecido
        /// </summary>
        /// <value>
        /// The erro authorization empty.
        /// </value>
        public string ERROR_AUTHORIZATION_EMPTY => string.Format("Não existem dados de autenticação disponíveis no {0}.\r\n\r\nPor favor, acesse o site do ERP vá até a aba de configurações de Nota Fiscal e aguarde a confirmação que o {0} está funcionando corretamente", APPLICATION_TITLE);
        /// <summary>
        /// Mensagem de erro e orientação na utilização do software quando a opção de sincronia completa com o ERP é requerida pelo software
        /// </summary>
        /// <value>
        /// The erro synchronize required.
        /// </value>
        public string ERROR_SYNC_FULL_REQUIRED => "Por favor feche o caixa do PDV e marque a opção \"Forçar carregamento completo dos dados do ERP\" para que os dados da sincronia do PDV sejam transferidos para o " + APPLICATION_TITLE;
        /// <summary>
        /// Parametro de identificação da instalação do sistema
        /// </summary>
        /// <value>
        /// The error request parameters required.
        /// </value>
        public string ERROR_REQUEST_BASE_PARAMETERS_REQUIRED => "Os parâmetros \"installId\", \"installationDomain\" e \"fullInstallationDomain\" são obrigatórios e devem ser enviados no Request";
        /// <summary>
        /// Mensagem de erro quando o usuario não foi encontrado
        /// </summary>
        /// <value>
        /// The error login invalid user.
        /// </value>
        public string ERROR_LOGIN_INVALID_USER => "Usuário não encontrado. Se você cadastrou esse usuário recentemente no ERP, por favor feche o caixa do PDV e faça uma sincronia marcando a opção \"Forçar carregamento completo dos dados do ERP\" para que os dados de usuário sejam atualizados no " + APPLICATION_TITLE;
        /// <summary>
        /// Mensagem de erronquando a senha do usuario esta incorreta
        /// </summary>
        /// <value>
        /// The error login invalid password.
        /// </value>
        public string ERROR_LOGIN_INVALID_PASSWORD => "Senha incorreta. Se você alterou a senha recentemente desse usuário no ERP, por favor feche o caixa do PDV e faça uma sincronia marcando a opção \"Forçar carregamento completo dos dados do ERP\" para que os dados de senha sejam atualizados no " + APPLICATION_TITLE;
        /// <summary>
        /// Mensagem de erro para notificar para usar uma versão válida
        /// </summary>
        /// <value>
        /// The error incompatible windows version.
        /// </value>
        public string ERROR_INCOMPATIBLE_WINDOWS_VERSION => "Sua versão do Windows não é compatível com o " + APPLICATION_TITLE + ", a versão mínima suportada é o Windows 7 com Service Pack 1.\r\n\r\nPor favor, instale uma versão mais recente do Windows.";
        /// <summary>
        /// Gets the name of the dotnet update file.
        /// </summary>
        /// <value>
        /// The name of the dotnet update file.
        /// </value>
        public string DOTNET_UPDATE_FILE_NAME => "NDP47-KB3186497-x86-x64-AllOS-ENU.exe";
        /// <summary>
        /// Gets or sets the dotnet update URL.
        /// </summary>
        /// <value>
        /// The dotnet update URL.
        /// </value>
        public string DOTNET_UPDATE_URL { get; set; }
        /// <summary>
        /// Gets the size of the dotnet update file.
        /// </summary>
        /// <value>
        /// The size of the dotnet update file.
        /// </value>
        public int DOTNET_UPDATE_SIZE_BYTES => 61586744;
        #region Technical representative

        /// <summary>
        /// CNPJ do Representante Técnico/Empresa Emissora que vai ser cadatrado na Sefaz para emissão da NFe
        /// </summary>
        public string TECHNICAL_REPRESENTATIVE_DOCUMENT { get; }

        /// <summary>
        /// Nome do Representante Técnico
        /// </summary>
        public string TECHNICAL_REPRESENTATIVE_NAME { get; }

        /// <summary>
        /// Email do Representante Técnico
        /// </summary>
        public string TECHNICAL_REPRESENTATIVE_EMAIL { get; }

        /// <summary>
        /// Telefone do Representante Técnico
        /// </summary>
        public string TECHNICAL_REPRESENTATIVE_PHONE { get; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AppGlobalConfiguration"/> class.
        /// </summary>
        public AppGlobalConfiguration()
        {
            // Title is built into ERROR_AUTHORIZATION_EMPTY, ERROR_SYNC_FULL_REQUIRED and the
            // other messages at each read. Changing it here rebrands all of them.
            this.APPLICATION_TITLE = "Brabedor - Assinador Digital";
            // Icon comes from the embedded resources. A missing resource name would surface here
            // as a null icon, not as an exception.
            this.APP_ICO = CyraRel.Properties.Resources.app_ico_brabedor;
            // The small and big logos use the same bitmap, so both sizes show identical artwork.
            this.APP_LOGO_SMALL = CyraRel.Properties.Resources.logo_brabedor;
            this.APP_LOGO_BIG = CyraRel.Properties.Resources.logo_brabedor;
            // The year is read from the local clock once, at construction. An instance created in
            // year N shows "© Brabedor N" for as long as it lives, even across a year change.
            this.COPYRIGHT = string.Format("© Brabedor {0}", DateTime.Now.Year);
            this.URL_SITE = "https://signer-portal.example/";
            // Begins with a dot so it can follow a host prefix such as URL_API_ERP. Putting
            // "api-erp" in front yields "api-erp.signer-portal.example" with no separator added.
            this.URL_MAIN_API_DOMAIN = ".signer-portal.example";
            this.URL_API_ERP = "api-erp";
            this.URL_API_INVOICE_ISSUER = "api-invoiceissuer";
            this.CREATED_BY = "GERADO BRABEDOR";
            this.SUPPORT_EMAIL = "support@signer-portal.example";
            this.ERP_DOMAIN = "signer-portal.example";
            // Update host with no trailing slash. File names such as UPDATE_FILE_NAME or
            // VERSION_FILE_NAME need a "/" between them when joined.
            this.URL_SERVER_UPDATE = "https://updates.signer-portal.example";
            // A RAR package, which ties updating to an extractor able to read that format.
            this.UPDATE_FILE_NAME = "NorsaNia.rar";
            this.SETUP_FILE_NAME = "NorsaNia.Setup.msi";
            // File name and password together identify the local SQLite store. Changing either
            // leaves an existing database file unopenable under the new settings.
            this.SQLITE_FILE_NAME = "NorsaNia.sqlite";
            this.SQLITE_PASSWORD = "<SQLITE_PASSWORD>";
            // The file name at the end of this URL equals DOTNET_UPDATE_FILE_NAME, and
            // DOTNET_UPDATE_SIZE_BYTES describes that same file. All three must change together.
            this.DOTNET_UPDATE_URL = "https://updates.signer-portal.example/NDP47-KB3186497-x86-x64-AllOS-ENU.exe";
            this.MESSAGE_OPEN_MY_ERP = "Abrir o emissor NFe Brabedor...";
            // Key path with no hive. The root hive is chosen wherever the path is opened, so
            // moving it changes where existing settings are found.
            this.REGISTRY_ROOT_PATH = @"SOFTWARE\NorsaNia\NorsaNia";
            // Fixed identifier sent to the API as the origin of the data. Every installation of
            // this build reports the same value.
            this.SOURCE_ID = 93;
            this.DOCUMENT_ALLOWED = "";

            // Fourteen digits, the length of a CNPJ, kept as a string so leading zeros survive.
            TECHNICAL_REPRESENTATIVE_DOCUMENT = "00000000000000";
            TECHNICAL_REPRESENTATIVE_NAME = "Suporte";
            TECHNICAL_REPRESENTATIVE_EMAIL = "representative@signer-portal.example";
            // Phone is kept as a digit string, not a number, so its leading zero is preserved.
            TECHNICAL_REPRESENTATIVE_PHONE = "08000000000";
        }
    }
}
