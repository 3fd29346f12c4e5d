namespace Galmelia.IvatEngineService {
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="EngineServiceSoap", Namespace="http://tempuri.org/")]
	public partial class EngineService : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		private System.Threading.SendOrPostCallback AnalyseDocumentOperationCompleted;
		
		private System.Threading.SendOrPostCallback GetDocumentReportStatusOperationCompleted;
		
		/// <remarks/>
		public EngineService() {
			this.Url = global::Galmelia.Properties.Settings.Default.Galmelia_IvatEngineService_EngineService;
		}
		
		/// <remarks/>
		public event AnalyseDocumentCompletedEventHandler AnalyseDocumentCompleted;
		
		/// <remarks/>
		public event GetDocumentReportStatusCompletedEventHandler GetDocumentReportStatusCompleted;
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AnalyseDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string AnalyseDocument(string document) {
			object[] results = this.Invoke("AnalyseDocument", new object[] {
						document});
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public void AnalyseDocumentAsync(string document) {
			this.AnalyseDocumentAsync(document, null);
		}
		
		/// <remarks/>
		public void AnalyseDocumentAsync(string document, object userState) {
			if ((this.AnalyseDocumentOperationCompleted == null)) {
				this.AnalyseDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAnalyseDocumentOperationCompleted);
			}
			this.InvokeAsync("AnalyseDocument", new object[] {
						document}, this.AnalyseDocumentOperationCompleted, userState);
		}
		
		private void OnAnalyseDocumentOperationCompleted(object arg) {
			if ((this.AnalyseDocumentCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.AnalyseDocumentCompleted(this, new AnalyseDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDocumentReportStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetDocumentReportStatus(string documentReference) {
			object[] results = this.Invoke("GetDocumentReportStatus", new object[] {
						documentReference});
			return ((int)(results[0]));
		}
		
		/// <remarks/>
		public void GetDocumentReportStatusAsync(string documentReference) {
			this.GetDocumentReportStatusAsync(documentReference, null);
		}
		
		/// <remarks/>
		public void GetDocumentReportStatusAsync(string documentReference, object userState) {
			if ((this.GetDocumentReportStatusOperationCompleted == null)) {
				this.GetDocumentReportStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDocumentReportStatusOperationCompleted);
			}
			this.InvokeAsync("GetDocumentReportStatus", new object[] {
						documentReference}, this.GetDocumentReportStatusOperationCompleted, userState);
		}
		
		private void OnGetDocumentReportStatusOperationCompleted(object arg) {
			if ((this.GetDocumentReportStatusCompleted != null)) {
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetDocumentReportStatusCompleted(this, new GetDocumentReportStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <remarks/>
		public new void CancelAsync(object userState) {
			base.CancelAsync(userState);
		}
	}
	

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
	public delegate void AnalyseDocumentCompletedEventHandler(object sender, AnalyseDocumentCompletedEventArgs e);

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
	public delegate void GetDocumentReportStatusCompletedEventHandler(object sender, GetDocumentReportStatusCompletedEventArgs e);

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class AnalyseDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		internal AnalyseDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public string Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class GetDocumentReportStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		internal GetDocumentReportStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public int Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((int)(this.results[0]));
			}
		}
	}
}
