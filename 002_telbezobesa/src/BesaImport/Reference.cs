#pragma warning disable 1591

namespace telbezo.besa.BesaImport {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void importEmployeeCompletedEventHandler(object sender, importEmployeeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void importPartnerCompletedEventHandler(object sender, importPartnerCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void importResidentCompletedEventHandler(object sender, importResidentCompletedEventArgs e);
}

#pragma warning restore 1591
