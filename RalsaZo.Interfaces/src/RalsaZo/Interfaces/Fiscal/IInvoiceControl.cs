using System;

namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface que contém as informações do retorno da emissão de uma nota fiscal que o plugin chama, representado no banco pela tabela "InvoiceCore.InvoiceControl".
    /// </summary>
    public interface IInvoiceControl
    {
        /// <summary>
        /// A string here, while IInvoice.UniqueID is a Guid.
        /// </summary>
        string InvoiceUniqueID { get; }//ID da nota fiscal que o plugin chama
        string Response { get; }//Mensagem de retorno do plugin de nota fiscal
        int ResponseCode { get; }//Código interno de retorno do plugin de nota fiscal
        string Receipt { get; }//Recibo retornado pelo plugin de nota fiscal
        DateTime CreatedDate { get; }//Data de que foi realizada
        /// <summary>
        /// Certificate details are recorded so that each issue shows which certificate was in use.
        /// </summary>
        DateTime CertificateValidity { get; }//Data da validade do certificado usado no momento
        string CertificateType { get; }//Tipo do certificado usado no momento
        string CertificateSubject { get; }//O nome do titular do certificado usado no momento
        string XmlUrl { get; }//XML de retorno do plugin
    }
}
