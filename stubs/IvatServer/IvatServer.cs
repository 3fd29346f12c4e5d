// Stand-in for the COM engine server IvatServer, which is not available on this machine.
// It keeps the interop shape the engine service calls (IComIvatEngineFactory,
// ComIvatEngineFactoryClass, IComIvatEngine, ComIvatEngine, ComIvatEngineClass).
using System;
using System.Runtime.InteropServices;

namespace IvatServer
{
    public interface IComIvatEngine
    {
        void SetLanguage(int language, out int outLanguage);
        void SetXMLInvoice(string xmlInvoice, out int returnValue);
        void GetXMLResponse(out string response, out int result);
        void GetErrorMessage(out string errorMessage);
        void GetOwnVATCode(int ownVatCodeId, out string ownVatCode);
        void GetReportingDocument(out string reportingDocument);
        void GetEngineVersion(out string engineVersion);
    }

    [CoClass(typeof(ComIvatEngineClass))]
    public interface ComIvatEngine : IComIvatEngine
    {
    }

    public interface IComIvatEngineFactory
    {
        void CreateIvatEngine(out ComIvatEngine engine);
    }

    public class ComIvatEngineFactoryClass : IComIvatEngineFactory
    {
        public void CreateIvatEngine(out ComIvatEngine engine)
        {
            engine = new ComIvatEngineClass();
        }
    }

    public class ComIvatEngineClass : ComIvatEngine
    {
        public void SetLanguage(int language, out int outLanguage) { throw new NotImplementedException(); }
        public void SetXMLInvoice(string xmlInvoice, out int returnValue) { throw new NotImplementedException(); }
        public void GetXMLResponse(out string response, out int result) { throw new NotImplementedException(); }
        public void GetErrorMessage(out string errorMessage) { throw new NotImplementedException(); }
        public void GetOwnVATCode(int ownVatCodeId, out string ownVatCode) { throw new NotImplementedException(); }
        public void GetReportingDocument(out string reportingDocument) { throw new NotImplementedException(); }
        public void GetEngineVersion(out string engineVersion) { throw new NotImplementedException(); }
    }
}
