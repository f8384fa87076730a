namespace RalsaZo.Library.SAT.Models
{
    /// <summary>
    /// Retorno de EnviarDadosVenda / CancelarUltimaVenda do SAT
    /// (numeroSessao|EEEEE|CCCC|mensagem|cod|mensagemSEFAZ|arquivoCFeBase64|timeStamp|chaveConsulta|valorTotalCFe|CPFCNPJValue|assinaturaQRCODE)
    /// </summary>
    public class SatResponse
    {
        public int SessionCode { get; set; }

        /// <summary>
        /// EEEEE: 06000 = venda emitida, 07000 = venda cancelada
        /// </summary>
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// XML do CF-e (arquivoCFeSAT decodificado)
        /// </summary>
        public string Xml { get; set; }

        /// <summary>
        /// Chave de acesso do CF-e (44 dígitos, sem o prefixo "CFe")
        /// </summary>
        public string InvoiceKey { get; set; }

        /// <summary>
        /// Conteúdo do QR Code: chave|timeStamp|valorTotal|CPFCNPJ|assinaturaQRCODE
        /// </summary>
        public string QRCode { get; set; }
    }
}
