/*
 * Defines a WCF client for the NfeAutorizacao lot authorization operation, which carries a
 * nfeCabecMsg SOAP header. The caller builds NfeAutorizacaoSoapClient with a binding and an
 * endpoint, then calls the public nfeAutorizacaoLote with a header and an XML body. That method
 * packs both into nfeAutorizacaoLoteRequest and sends it through the explicit interface method to
 * the WCF channel. It then copies the reply header back into the caller's variable and returns the
 * result node.
 */
namespace RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310 {
/// <summary>
/// ConfigurationName names an endpoint entry in WCF configuration. The only constructor here still
/// takes the binding and address directly.
/// </summary>
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", ConfigurationName="NFCe_RS_Autorizacao310.NfeAutorizacaoSoap")]
public interface NfeAutorizacaoSoap {
    /// <summary>
    /// ReplyAction "*" lets the proxy accept any action on the reply. SupportFaults makes SOAP
    /// faults deserialize through XmlSerializer as well.
    /// </summary>
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", ReplyAction="*")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteResponse nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteRequest request);
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
public partial class nfeCabecMsg {
    public string cUF { get; set; }
    public string versaoDados { get; set; }
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteRequest {
    /// <summary>
    /// With IsWrapped=false this header and the body node go straight into the envelope, with no
    /// wrapper element.
    /// </summary>
    [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeCabecMsg nfeCabecMsg;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", Order=0)]
    public System.Xml.XmlNode nfeDadosMsg;
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteResponse {
    [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeCabecMsg nfeCabecMsg;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", Order=0)]
    public System.Xml.XmlNode nfeAutorizacaoLoteResult;
}

public partial class NfeAutorizacaoSoapClient : System.ServiceModel.ClientBase<RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.NfeAutorizacaoSoap>, RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.NfeAutorizacaoSoap {
    public NfeAutorizacaoSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    /// <summary>
    /// The explicit implementation keeps the message-contract form off the public surface and
    /// forwards straight to the WCF channel.
    /// </summary>
    RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteResponse RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.NfeAutorizacaoSoap.nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteRequest request) {
        return base.Channel.nfeAutorizacaoLote(request);
    }
    
    public System.Xml.XmlNode nfeAutorizacaoLote(ref RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeCabecMsg nfeCabecMsg, System.Xml.XmlNode nfeDadosMsg) {
        RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteRequest inValue = new RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteRequest();
        inValue.nfeCabecMsg = nfeCabecMsg;
        inValue.nfeDadosMsg = nfeDadosMsg;
        RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.nfeAutorizacaoLoteResponse retVal = ((RalsaZo.TestaCertificado.NFCe_RS_Autorizacao310.NfeAutorizacaoSoap)(this)).nfeAutorizacaoLote(inValue);
        // The header is a ref parameter, so the header from the reply overwrites the caller's copy
        // after each call.
        nfeCabecMsg = retVal.nfeCabecMsg;
        return retVal.nfeAutorizacaoLoteResult;
    }
}
}
