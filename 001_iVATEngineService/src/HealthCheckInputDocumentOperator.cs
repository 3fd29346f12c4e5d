/*
 * Runs a health-check XML document through a COM VAT engine and stores the engine's XML reply in
 * the response document. The operator holds one engine factory, either created here or passed in.
 * Each AnalyseDocument call asks that factory for a fresh engine and wraps it in a proxy. It sends
 * the input's inner XML, reads back the reply, and disposes the proxy. Dispose, also reached from
 * the finalizer, releases the factory's COM wrapper once and marks the instance disposed.
 */
namespace iVATEngineService
{
    using IvatServer;
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// 処理内容:
    /// 健康チェック向けの入力文書 （<see cref="HealthCheckInputDocument"/>）に対して解析処理を実施して，
    /// 解析結果を健康チェック向けの結果文書 （<see cref="HealthCheckResponseDocument"/>）で返します。
    /// </summary>
    public class HealthCheckInputDocumentOperator : IInputDocumentOperator, IDisposable
    {
        /// <summary>
        /// e-文書共通のVATエンジン生成器
        /// </summary>
        private ComIvatEngineFactoryClass m_EngineFactory;

        /// <summary>
        /// 廃棄済みフラグ: false: 廃棄済ではない, true: 廃棄済
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// デフォルト コンストラクタ
        /// </summary>
        public HealthCheckInputDocumentOperator()
        {
            m_EngineFactory = new ComIvatEngineFactoryClass();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="comIvatEngineFactoryClass">e文書共通のVATエンジン生成器クラスのオブジェクト</param>
        public HealthCheckInputDocumentOperator(ComIvatEngineFactoryClass comIvatEngineFactoryClass)
        {
            // The passed factory is kept as is, so Dispose will release this same object if it is
            // a COM object.
            m_EngineFactory = comIvatEngineFactoryClass;
        }

        /// <summary>
        /// デストラクタ: インスタンスの状態を破棄する。
        /// </summary>
        ~HealthCheckInputDocumentOperator()
        {
            // Runs only when Dispose was never called, because Dispose suppresses finalization.
            this.Dispose();
        }

        /// <summary>
        /// インスタンスの状態を破棄する。
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // The flag lets Dispose run twice, from user code and then the finalizer, with the
                // release done only once.
                if (!m_Disposed)
                {
                    // The COM check guards ReleaseComObject, which accepts only COM wrappers.
                    if (m_EngineFactory != null && System.Runtime.InteropServices.Marshal.IsComObject(m_EngineFactory))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_EngineFactory);

                    m_EngineFactory = null;

                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// 入力文書の解析を行う。
        /// </summary>
        /// <param name="inputDocument">入力文書</param>
        /// <param name="responseDocument">結果文書</param>
        public void AnalyseDocument(IInputDocument inputDocument, IResponseDocument responseDocument)
        {
            // A new engine is created on every call rather than kept on the instance.
            m_EngineFactory.CreateIvatEngine(out ComIvatEngine eng);

            XmlDocument xmlResDoc;
            // The proxy is disposed right after the reply is read, before the reply is stored in
            // the response.
            using (iVATEngineProxy proxy = new iVATEngineProxy(eng))
            {
                var input = inputDocument as HealthCheckInputDocument;

                // The engine receives the whole input document as its inner XML text.
                proxy.SetXmlInvoice(input.XmlDocument.InnerXml);

                xmlResDoc = proxy.GetXmlResponse();
            }

            (responseDocument as HealthCheckResponseDocument).XmlDocument = xmlResDoc;
        }
    }
}
