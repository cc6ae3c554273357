/*
 * Registers the archive-backed virtual path provider when ASP.NET runs AppInitialize at startup.
 */
using System.Web;
using System.Web.Hosting;

public class AppStart
{
    public static void AppInitialize()
    {
        ZipVirtualPathProvider virtualPathProvider = new ZipVirtualPathProvider();
        HostingEnvironment.RegisterVirtualPathProvider(virtualPathProvider);
    }
}
