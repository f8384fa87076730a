/*
 * Declares the WCF service contract and message types for NFeAutorizacao4 lot authorization. Lots
 * can be sent as an XML node or as a string body in the Zip operation. Each form has a synchronous
 * and a Task-based method. Only the contract and the unwrapped message types appear here, and
 * neither request nor reply carries a SOAP header.
 */
namespace RalsaZo.TestaCertificado.NFe_SP_Autorizacao400 {
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", ConfigurationName="NFe_SP_Autorizacao400.NFeAutorizacao4Soap12")]
public interface NFeAutorizacao4Soap12 {
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLote", ReplyAction="*")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest request);
    
    /// <summary>
    /// WCF treats this and nfeAutorizacaoLote as one operation, because the names differ only by
    /// the Async suffix and the actions match.
    /// </summary>
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLote", ReplyAction="*")]
    System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse> nfeAutorizacaoLoteAsync(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest request);
    
    /// <summary>
    /// Zip variant: the reply type has the same shape, but the request body is a string.
    /// </summary>
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLoteZip", ReplyAction="*")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse nfeAutorizacaoLoteZip(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest request);
    
    /// <summary>
    /// Task-based pair of nfeAutorizacaoLoteZip, matched by name and action.
    /// </summary>
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLoteZip", ReplyAction="*")]
    System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse> nfeAutorizacaoLoteZipAsync(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest request);
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteRequest {
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public System.Xml.XmlNode nfeDadosMsg;
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteResponse {
    /// <summary>
    /// Reply body node, shaped the same as the zipped operation's reply.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public System.Xml.XmlNode nfeResultMsg;
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteZipRequest {
    /// <summary>
    /// A string member rather than an XmlNode, so the payload travels as element text.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public string nfeDadosMsgZip;
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteZipResponse {
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public System.Xml.XmlNode nfeResultMsg;
}
}
