namespace Ralsavel.eDeklaracje.pl.gov.edeklaracje.test_bramka {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GateServiceSOAP", Namespace="http://e-deklaracje.mf.gov.pl/")]
    public partial class GateService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public GateService() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["GateService"];
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:sendDocument", RequestNamespace="http://e-deklaracje.mf.gov.pl/", ResponseNamespace="http://e-deklaracje.mf.gov.pl/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("refId")]
        public string sendDocument([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] document, out int status, out string statusOpis) {
            object[] results = this.Invoke("sendDocument", new object[] {
                        document});
            status = ((int)(results[1]));
            statusOpis = ((string)(results[2]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:requestUPO", RequestNamespace="http://e-deklaracje.mf.gov.pl/", ResponseNamespace="http://e-deklaracje.mf.gov.pl/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("upo")]
        public string requestUPO(string refId, string language, out int status, out string statusOpis) {
            object[] results = this.Invoke("requestUPO", new object[] {
                        refId,
                        language});
            status = ((int)(results[1]));
            statusOpis = ((string)(results[2]));
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public partial class requestUPOCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal requestUPOCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public partial class sendDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal sendDocumentCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public partial class sendUnsignDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal sendUnsignDocumentCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
