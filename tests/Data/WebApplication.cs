using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace Galmelia.Tests.Data
{
    /// <summary>
    /// Runs a call inside an ASP.NET application domain whose Web.config holds the given
    /// elements, as the web applications that use the library run it; the domain finds the test
    /// assemblies through a bin link to the test output folder.
    /// </summary>
    public sealed class WebApplication : MarshalByRefObject
    {
        public static T Run<T>(string configuration, Func<T> call)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Web.config"), "<?xml version=\"1.0\"?><configuration>" + configuration + "</configuration>");
            Process.Start("ln", "-s " + AppDomain.CurrentDomain.BaseDirectory + " " + Path.Combine(folder, "bin")).WaitForExit();
            try
            {
                WebApplication application = (WebApplication)ApplicationHost.CreateApplicationHost(typeof(WebApplication), "/", folder);
                return (T)application.Call(call);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        public object Call<T>(Func<T> call)
        {
            try
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("start.aspx", "", TextWriter.Null));
                return call();
            }
            finally
            {
                HttpRuntime.UnloadAppDomain();
            }
        }
    }
}
