#pragma warning disable 1591

namespace telbezo.besa.BesaResource {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void getAnalysisCompletedEventHandler(object sender, getAnalysisCompletedEventArgs e);
}

#pragma warning restore 1591
