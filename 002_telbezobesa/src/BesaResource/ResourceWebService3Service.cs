using telbezo.besa.Model;
using Serilog;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace telbezo.besa.BesaResource
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ResourceWebService3SoapBinding", Namespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3")]
    public class ResourceWebService3Service : System.Web.Services.Protocols.SoapHttpClientProtocol, IResouceWebService
    {

        private AuthenticationHeader authenticationHeaderValueField;

        private System.Threading.SendOrPostCallback getAnalysisOperationCompleted;

        public ResourceWebService3Service()
        {
            this.Url = "https://www.siems.ch/besatest/services/ResourceWebService3";
        }

        public AuthenticationHeader AuthenticationHeaderValue
        {
            get
            {
                return this.authenticationHeaderValueField;
            }
            set
            {
                this.authenticationHeaderValueField = value;
            }
        }

        public event getAnalysisCompletedEventHandler getAnalysisCompleted;

        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthenticationHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getAnalysis", RequestNamespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3", ResponseNamespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("getAnalysisReturn")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("getAnalysisReturn", IsNullable = false)]
        public BrAnalysisWsVo[] getAnalysis(string residentId, string startDate, string endDate)
        {
            object[] results = this.Invoke("getAnalysis", new object[] {
                        residentId,
                        startDate,
                        endDate});
            return ((BrAnalysisWsVo[])(results[0]));
        }

        public void getAnalysisAsync(string residentId, string startDate, string endDate)
        {
            this.getAnalysisAsync(residentId, startDate, endDate, null);
        }

        public void getAnalysisAsync(string residentId, string startDate, string endDate, object userState)
        {
            if ((this.getAnalysisOperationCompleted == null))
            {
                this.getAnalysisOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAnalysisOperationCompleted);
            }
            this.InvokeAsync("getAnalysis", new object[] {
                        residentId,
                        startDate,
                        endDate}, this.getAnalysisOperationCompleted, userState);
        }

        private void OngetAnalysisOperationCompleted(object arg)
        {
            if ((this.getAnalysisCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAnalysisCompleted(this, new getAnalysisCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        public Task<Result<BrAnalysisWsVo>> GetAnalysisAsync(string residentId, string startDate, string endDate)
        {
            return Task.Factory.StartNew<Result<BrAnalysisWsVo>>(() =>
            {
                return GetAnalysis(residentId, startDate, endDate);
            });
        }

        private Result<BrAnalysisWsVo> GetAnalysis(string residentId, string startDate, string endDate)
        {
            BrAnalysisWsVo[] analyses = null;

            int resultErrorCode = 0;
            try
            {
                analyses = this.getAnalysis(residentId, startDate, endDate);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Regex regEx = new Regex("Resident not found", RegexOptions.IgnoreCase);
                if (regEx.IsMatch(ex.Message))
                {
                    resultErrorCode = 1;
                }
                else
                {
                    Log.Error("Fehler GetAnalysis: " + ex.Message);
                    resultErrorCode = 99;
                }
            }
            catch
            {
                Log.Error("Fehler GetAnalysis ohne SoapException");
                resultErrorCode = 99;
            }

            BrAnalysisWsVo value = null;
            if (analyses != null)
            {
                value = analyses.OrderByDescending(x => x.observationSurveyDate).FirstOrDefault();
            }

            return new Result<BrAnalysisWsVo>() { Value = value, ErrorCode = resultErrorCode };
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3", IsNullable = false)]
    public class AuthenticationHeader : System.Web.Services.Protocols.SoapHeader
    {

        private string usernameField;

        private string passwordField;

        public string username
        {
            get
            {
                return this.usernameField;
            }
            set
            {
                this.usernameField = value;
            }
        }

        public string password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3")]
    public class BrThemeElementWsVo
    {

        private string assessQuestionField;

        private System.Nullable<int> classificationField;

        private string nandaIField;

        private string textField;

        private bool validatedField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string assessQuestion
        {
            get
            {
                return this.assessQuestionField;
            }
            set
            {
                this.assessQuestionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> classification
        {
            get
            {
                return this.classificationField;
            }
            set
            {
                this.classificationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string nandaI
        {
            get
            {
                return this.nandaIField;
            }
            set
            {
                this.nandaIField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
            }
        }

        public bool validated
        {
            get
            {
                return this.validatedField;
            }
            set
            {
                this.validatedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ch.tecost.siems.webservice.besa.resourceWebService.version3")]
    public class BrThemeWsVo
    {

        private string categoryNameField;

        private System.Nullable<long> categoryNumberField;

        private string customDiagField;

        private BrThemeElementWsVo[] elementsField;

        private string nandaField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string categoryName
        {
            get
            {
                return this.categoryNameField;
            }
            set
            {
                this.categoryNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<long> categoryNumber
        {
            get
            {
                return this.categoryNumberField;
            }
            set
            {
                this.categoryNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string customDiag
        {
            get
            {
                return this.customDiagField;
            }
            set
            {
                this.customDiagField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("elements", IsNullable = false)]
        public BrThemeElementWsVo[] elements
        {
            get
            {
                return this.elementsField;
            }
            set
            {
                this.elementsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string nanda
        {
            get
            {
                return this.nandaField;
            }
            set
            {
                this.nandaField = value;
            }
        }
    }
}
