namespace RalsaZo.TestaCertificado.NFe_SP_Autorizacao400 {
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class NFeAutorizacao4Soap12Client : System.ServiceModel.ClientBase<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12>, RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12 {
    public NFeAutorizacao4Soap12Client() {
    }
    
    public NFeAutorizacao4Soap12Client(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public NFeAutorizacao4Soap12Client(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public NFeAutorizacao4Soap12Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public NFeAutorizacao4Soap12Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12.nfeAutorizacaoLote(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest request) {
        return base.Channel.nfeAutorizacaoLote(request);
    }
    
    public System.Xml.XmlNode nfeAutorizacaoLote(System.Xml.XmlNode nfeDadosMsg) {
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest inValue = new RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest();
        inValue.nfeDadosMsg = nfeDadosMsg;
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse retVal = ((RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12)(this)).nfeAutorizacaoLote(inValue);
        return retVal.nfeResultMsg;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse> RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12.nfeAutorizacaoLoteAsync(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest request) {
        return base.Channel.nfeAutorizacaoLoteAsync(request);
    }
    
    public System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteResponse> nfeAutorizacaoLoteAsync(System.Xml.XmlNode nfeDadosMsg) {
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest inValue = new RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteRequest();
        inValue.nfeDadosMsg = nfeDadosMsg;
        return ((RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12)(this)).nfeAutorizacaoLoteAsync(inValue);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12.nfeAutorizacaoLoteZip(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest request) {
        return base.Channel.nfeAutorizacaoLoteZip(request);
    }
    
    public System.Xml.XmlNode nfeAutorizacaoLoteZip(string nfeDadosMsgZip) {
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest inValue = new RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest();
        inValue.nfeDadosMsgZip = nfeDadosMsgZip;
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse retVal = ((RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12)(this)).nfeAutorizacaoLoteZip(inValue);
        return retVal.nfeResultMsg;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse> RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12.nfeAutorizacaoLoteZipAsync(RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest request) {
        return base.Channel.nfeAutorizacaoLoteZipAsync(request);
    }
    
    public System.Threading.Tasks.Task<RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipResponse> nfeAutorizacaoLoteZipAsync(string nfeDadosMsgZip) {
        RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest inValue = new RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.nfeAutorizacaoLoteZipRequest();
        inValue.nfeDadosMsgZip = nfeDadosMsgZip;
        return ((RalsaZo.TestaCertificado.NFe_SP_Autorizacao400.NFeAutorizacao4Soap12)(this)).nfeAutorizacaoLoteZipAsync(inValue);
    }
}
}
