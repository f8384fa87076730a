/*
 * Defines a WCF client for the NFeAutorizacao4 lot authorization operation, where request and
 * reply carry only an XML body and no header. NFeAutorizacao4SoapClient takes its binding and
 * endpoint in the constructor. The public nfeAutorizacaoLote wraps the body node in a request and
 * calls the explicit interface method, which forwards it to the channel. It returns the reply's
 * nfeResultMsg node.
 */
namespace RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400 {
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", ConfigurationName="NFCe_RS_Autorizacao400.NFeAutorizacao4Soap")]
public interface NFeAutorizacao4Soap {
    /// <summary>
    /// ReplyAction "*" accepts any reply action. SupportFaults lets SOAP faults be read through
    /// XmlSerializer.
    /// </summary>
    [System.ServiceModel.OperationContractAttribute(Action="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLote", ReplyAction="*")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteResponse nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteRequest request);
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteRequest {
    /// <summary>
    /// With IsWrapped=false the node sits directly in the SOAP body.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public System.Xml.XmlNode nfeDadosMsg;
}

[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class nfeAutorizacaoLoteResponse {
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4", Order=0)]
    public System.Xml.XmlNode nfeResultMsg;
}

public partial class NFeAutorizacao4SoapClient : System.ServiceModel.ClientBase<RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.NFeAutorizacao4Soap>, RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.NFeAutorizacao4Soap {
    public NFeAutorizacao4SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteResponse RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.NFeAutorizacao4Soap.nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteRequest request) {
        return base.Channel.nfeAutorizacaoLote(request);
    }
    
    public System.Xml.XmlNode nfeAutorizacaoLote(System.Xml.XmlNode nfeDadosMsg) {
        RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteRequest inValue = new RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteRequest();
        inValue.nfeDadosMsg = nfeDadosMsg;
        // Casting this to the contract reaches the explicit implementation, which sends the
        // request over base.Channel.
        RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.nfeAutorizacaoLoteResponse retVal = ((RalsaZo.TestaCertificado.NFCe_RS_Autorizacao400.NFeAutorizacao4Soap)(this)).nfeAutorizacaoLote(inValue);
        // This contract has no header, so only the result node comes back.
        return retVal.nfeResultMsg;
    }
}
}
