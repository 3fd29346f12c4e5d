/*
 * Holds one COM engine factory created at construction and releases it once, through Dispose or
 * the finalizer, with isDisposed preventing a second release.
 */
using System;
using IvatServer;
using System.Runtime.InteropServices;
using Galmelia;

namespace iVATEngineService
{
    public class iVATEngineFactory : IDisposable
    {
        private IComIvatEngineFactory m_ComEngineFactory;
        private bool isDisposed;

        public iVATEngineFactory()
        {
            m_ComEngineFactory = new ComIvatEngineFactoryClass();
        }

        public void Dispose()
        {
            // Marshal.IsComObject keeps ReleaseComObject from being called on a non-COM object.
            if(!isDisposed)
            {
                if (Marshal.IsComObject(m_ComEngineFactory))
                    Marshal.ReleaseComObject(m_ComEngineFactory);
                isDisposed = true;
            }
        }

        ~iVATEngineFactory()
        {
            Dispose();
        }
    }
}
