using System;

namespace RalsaZo.Models.Security
{
    /// <summary>
    /// Authentication session record. The token is the session ID.
    /// </summary>
    public class AuthSession
    {
        /// <summary>
        /// ID da sessão de autenticação - Token
        /// </summary>
        public string AuthSessionID { get; set; }

        /// <summary>
        /// ID da Chave de acesso
        /// </summary>
        public int AccessKeyID { get; set; }

        /// <summary>
        /// Tipo de Chave de Acesso
        /// </summary>
        public int AccessKeyTypeID { get; set; }

        /// <summary>
        /// Data de início da sessão
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Data da última renovação
        /// </summary>
        public DateTime? LastRenewDate { get; set; }

        /// <summary>
        /// Tempo para expirar
        /// </summary>
        public long ExpireIn { get; set; }

        /// <summary>
        /// Data de expiração da sessão
        /// </summary>
        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// Data de encerramento da sessão de autenticação
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Status da sessão de autenticação
        /// </summary>
        public int AuthSessionStatusID { get; set; }

        /// <summary>
        /// Nome do Status da sessão de autenticação
        /// </summary>
        public string AuthSessionStatusName { get; set; }

        /// <summary>
        /// ID do Install
        /// </summary>
        public int? InstallID { get; set; }

        /// <summary>
        /// ID do Usuário
        /// </summary>
        public int? UserID { get; set; }

        /// <summary>
        /// Endereço IP detectado
        /// </summary>
        public string DetectedIP { get; set; }

        /// <summary>
        /// Navegador detectado
        /// </summary>
        public string DetectedBrowser { get; set; }

        /// <summary>
        /// Endereço IP informado
        /// </summary>
        public string InformedIP { get; set; }

        /// <summary>
        /// Navegador informado
        /// </summary>
        public string InformedBrowser { get; set; }

        /// <summary>
        /// ID da chave de acesso do serviço
        /// </summary>
        public int? ServiceAccessKeyID { get; set; }

        /// <summary>
        /// ID da sessão de autenticação do serviço
        /// </summary>
        public string ServiceAuthSessionID { get; set; }
    }
}
