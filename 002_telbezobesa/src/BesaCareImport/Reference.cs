#pragma warning disable 1591

namespace telbezo.besa.BesaCareImport {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CareImportWebService3SoapBinding", Namespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3")]
    public partial class CareImportWebService3WSDelegatorService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthenticationHeader authenticationHeaderValueField;

        private System.Threading.SendOrPostCallback importCareDataOperationCompleted;

        private System.Threading.SendOrPostCallback importCareDataSurveyOperationCompleted;

        /// <remarks/>
        public CareImportWebService3WSDelegatorService() {
            this.Url = "https://besatest6.besa.systems/main/services/CareImportWebService3";
        }

        /// <remarks/>
        public AuthenticationHeader AuthenticationHeaderValue {
            get {
                return this.authenticationHeaderValueField;
            }
            set {
                this.authenticationHeaderValueField = value;
            }
        }

        /// <remarks/>
        public event importCareDataCompletedEventHandler importCareDataCompleted;

        /// <remarks/>
        public event importCareDataSurveyCompletedEventHandler importCareDataSurveyCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3", ResponseNamespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("importCareDataReturn")]
        public long importCareData(string residentId, string institutionId, [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] CareDataImportForWsVo[] careData) {
            object[] results = this.Invoke("importCareData", new object[] {
                        residentId,
                        institutionId,
                        careData});
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginimportCareData(string residentId, string institutionId, CareDataImportForWsVo[] careData, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("importCareData", new object[] {
                        residentId,
                        institutionId,
                        careData}, callback, asyncState);
        }
        
        /// <remarks/>
        public long EndimportCareData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public void importCareDataAsync(string residentId, string institutionId, CareDataImportForWsVo[] careData) {
            this.importCareDataAsync(residentId, institutionId, careData, null);
        }
        
        /// <remarks/>
        public void importCareDataAsync(string residentId, string institutionId, CareDataImportForWsVo[] careData, object userState) {
            if ((this.importCareDataOperationCompleted == null)) {
                this.importCareDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimportCareDataOperationCompleted);
            }
            this.InvokeAsync("importCareData", new object[] {
                        residentId,
                        institutionId,
                        careData}, this.importCareDataOperationCompleted, userState);
        }
        
        private void OnimportCareDataOperationCompleted(object arg) {
            if ((this.importCareDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.importCareDataCompleted(this, new importCareDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3", ResponseNamespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: System.Xml.Serialization.XmlElementAttribute("importCareDataSurveyReturn")]
        public long importCareDataSurvey(string residentId, string institutionId, CareDataSurveyImportForWsVo careDataSurvey) {
            object[] results = this.Invoke("importCareDataSurvey", new object[] {
                        residentId,
                        institutionId,
                        careDataSurvey});
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginimportCareDataSurvey(string residentId, string institutionId, CareDataSurveyImportForWsVo careDataSurvey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("importCareDataSurvey", new object[] {
                        residentId,
                        institutionId,
                        careDataSurvey}, callback, asyncState);
        }
        
        /// <remarks/>
        public long EndimportCareDataSurvey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public void importCareDataSurveyAsync(string residentId, string institutionId, CareDataSurveyImportForWsVo careDataSurvey) {
            this.importCareDataSurveyAsync(residentId, institutionId, careDataSurvey, null);
        }
        
        /// <remarks/>
        public void importCareDataSurveyAsync(string residentId, string institutionId, CareDataSurveyImportForWsVo careDataSurvey, object userState) {
            if ((this.importCareDataSurveyOperationCompleted == null)) {
                this.importCareDataSurveyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimportCareDataSurveyOperationCompleted);
            }
            this.InvokeAsync("importCareDataSurvey", new object[] {
                        residentId,
                        institutionId,
                        careDataSurvey}, this.importCareDataSurveyOperationCompleted, userState);
        }
        
        private void OnimportCareDataSurveyOperationCompleted(object arg) {
            if ((this.importCareDataSurveyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.importCareDataSurveyCompleted(this, new importCareDataSurveyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ch.tecost.siems.webservice.besa.besaImportWebService.version3")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ch.tecost.siems.webservice.besa.besaImportWebService.version3", IsNullable=false)]
    public partial class AuthenticationHeader : System.Web.Services.Protocols.SoapHeader {
        
        private string usernameField;
        
        private string passwordField;
        
        /// <remarks/>
        public string username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        
        /// <remarks/>
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3")]
    public partial class CareDataImportForWsVo {
        private string auxiliaryField;

        private string commentAndParticipationField;

        private string detailsField;

        private string dimensionField;

        private System.Nullable<float> frequencyField;

        private string measureNumberField;

        private string nursePresenceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string auxiliary {
            get {
                return this.auxiliaryField;
            }
            set {
                this.auxiliaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string commentAndParticipation {
            get {
                return this.commentAndParticipationField;
            }
            set {
                this.commentAndParticipationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string details {
            get {
                return this.detailsField;
            }
            set {
                this.detailsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string dimension {
            get {
                return this.dimensionField;
            }
            set {
                this.dimensionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public System.Nullable<float> frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string measureNumber {
            get {
                return this.measureNumberField;
            }
            set {
                this.measureNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string nursePresence {
            get {
                return this.nursePresenceField;
            }
            set {
                this.nursePresenceField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ch.tecost.siems.webservice.besa.careImportWebService.version3")]
    public partial class CareDataSurveyImportForWsVo {
        private string dateWeight30daysField;

        private string dateWeight6monthsField;

        private string dateWeightNowField;

        private System.Nullable<int> drugCountField;
        
        private string drugListField;

        private System.Nullable<float> weight30daysField;

        private System.Nullable<float> weight6monthsField;

        private System.Nullable<float> weightNowField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string dateWeight30days {
            get {
                return this.dateWeight30daysField;
            }
            set {
                this.dateWeight30daysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string dateWeight6months {
            get {
                return this.dateWeight6monthsField;
            }
            set {
                this.dateWeight6monthsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string dateWeightNow {
            get {
                return this.dateWeightNowField;
            }
            set {
                this.dateWeightNowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public System.Nullable<int> drugCount {
            get {
                return this.drugCountField;
            }
            set {
                this.drugCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string drugList {
            get {
                return this.drugListField;
            }
            set {
                this.drugListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public System.Nullable<float> weight30days {
            get {
                return this.weight30daysField;
            }
            set {
                this.weight30daysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public System.Nullable<float> weight6months {
            get {
                return this.weight6monthsField;
            }
            set {
                this.weight6monthsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public System.Nullable<float> weightNow {
            get {
                return this.weightNowField;
            }
            set {
                this.weightNowField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void importCareDataCompletedEventHandler(object sender, importCareDataCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class importCareDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal importCareDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public long Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void importCareDataSurveyCompletedEventHandler(object sender, importCareDataSurveyCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class importCareDataSurveyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal importCareDataSurveyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public long Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
