/*
 * Exposes an in-memory byte array as an ASP.NET virtual file under the given name.
 */
using System.IO;
using System.Web.Hosting;

public class ZipVirtualFile : VirtualFile
{
    string name;
    byte[] buffer;

    public override string Name
    {
        get { return name; }
    }

    public override Stream Open()
    {
        // Each call gets its own stream position over the shared array; a null buffer throws here.
        return new MemoryStream(buffer);
    }

    public ZipVirtualFile(string name, byte[] buffer) : base(name)
    {
        this.name = name;
        this.buffer = buffer;
    }
}
