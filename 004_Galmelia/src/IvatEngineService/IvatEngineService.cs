namespace Galmelia.IvatEngineService {
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;


	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
	public delegate void AnalyseDocumentCompletedEventHandler(object sender, AnalyseDocumentCompletedEventArgs e);

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
	public delegate void GetDocumentReportStatusCompletedEventHandler(object sender, GetDocumentReportStatusCompletedEventArgs e);


}
