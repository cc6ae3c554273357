/*
 * Serves an application's pages and files from a zip archive in App_Data, falling back to the next
 * registered provider for any path not in the archive. The constructor reads every entry into a
 * tree of in-memory directories and files rooted at the application's virtual root, then closes
 * the archive. Lookups compare exact virtual path strings against that tree, either by walking
 * down matching directory prefixes or by searching the whole tree depth-first.
 */
using System;
using System.Collections.Generic;
using System.Web.Hosting;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Web;
using System.Web.Caching;

public class ZipVirtualPathProvider : VirtualPathProvider
{
    string fileRootPath;
    string virtualRootPath;

    ZipVirtualDirectory root;

    public ZipVirtualPathProvider()
    {
        fileRootPath = HttpRuntime.AppDomainAppPath;
        virtualRootPath = VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath);

        // Builds the archive's physical path from the application root, which already ends with a
        // separator, so "App_Data" follows it directly.
        string zipPath = string.Format("{0}App_Data\\ZipSource.zip", fileRootPath);
        ZipFile zip = new ZipFile(zipPath);

        root = new ZipVirtualDirectory(virtualRootPath);

        // Entry names are appended to the virtual root, so "css/site.css" under "/app/" becomes
        // "/app/css/site.css". Each item is attached to the deepest directory already added whose
        // path prefixes it, so a directory entry must come before the entries inside it to become
        // their parent.
        foreach (ZipEntry entry in zip)
        {
            string itemVirtualPath = string.Format("{0}{1}", virtualRootPath, entry.Name);
         
            VirtualDirectory parent = GetParentDirectory(itemVirtualPath);
            ZipVirtualDirectory parentAsZVD = parent as ZipVirtualDirectory;
           
            VirtualFileBase item;

            if (entry.IsDirectory)
            {
                item = new ZipVirtualDirectory(itemVirtualPath); 
            }
            else
            {
                Stream stream = zip.GetInputStream(entry);
                // File contents are copied into memory here, using the uncompressed size from the
                // entry header.
                int size = (int)entry.Size;
                byte[] buffer = ReadAllBytes(stream, size);
                item = new ZipVirtualFile(itemVirtualPath, buffer);
            }
   
            parentAsZVD.AddVirtualItem(item);
        }
        zip.Close();
    }

    /// <summary>
    /// Descends from the root, at each level taking the first child directory whose virtual path is
    /// a prefix of the given path, until no child matches. For "/app/a/b.txt" with directories
    /// "/app/" and "/app/a/", it returns "/app/a/"; with no match it returns the root.
    /// </summary>
    private VirtualDirectory GetParentDirectory(string virtualPath)
    {
        VirtualDirectory parent = root;
        while (true)
        {
            bool found = false;
            foreach (VirtualDirectory dir in parent.Directories)
            {
                if (virtualPath.StartsWith(dir.VirtualPath))
                {
                    parent = dir;
                    found = true;
                    break;
                }
            }
            if (!found)
                break;
        }
        return parent;
    }

    public override bool DirectoryExists(string virtualDir)
    {
        // Searches the whole tree rather than following prefixes.
        bool matchFound = SearchDirectory(root, virtualDir);

        if (matchFound)
            return true;

        return Previous.DirectoryExists(virtualDir);
    }

    private bool SearchDirectory(VirtualDirectory parent, string virtualDir)
    {
        if (parent.VirtualPath == virtualDir)
            return true;

        foreach (VirtualDirectory child in parent.Directories)
        {
            bool found = SearchDirectory(child, virtualDir);

            if (found)
                return true;
        }

        return false;
    }

    public override bool FileExists(string virtualPath)
    {
        bool matchFound = SearchFile(root, virtualPath);

        if (matchFound)
            return true;

        return Previous.FileExists(virtualPath);
    }

    private bool SearchFile(VirtualDirectory parent, string virtualPath)
    {
        bool found = false;

        foreach (VirtualFile file in parent.Files)
        {
            if (file.VirtualPath == virtualPath)
                return true;
        }

        foreach (VirtualDirectory child in parent.Directories)
        {
            found = SearchFile(child, virtualPath);

            if (found)
                return true;
        }

        return false;
    }

    /// <summary>
    /// The deepest prefix directory equals the requested path only when that directory itself
    /// exists in the tree; for "/app/a/" the walk stops at "/app/a/" and returns it.
    /// </summary>
    public override VirtualDirectory GetDirectory(string virtualDir)
    {
        VirtualDirectory parent = GetParentDirectory(virtualDir);

        if (parent.VirtualPath == virtualDir)
            return parent;

        return Previous.GetDirectory(virtualDir);
    }

    /// <summary>
    /// Only the files of the deepest prefix directory are checked, so a file is found only if it
    /// sits in that directory.
    /// </summary>
    public override VirtualFile GetFile(string virtualPath)
    {
        VirtualDirectory parent = GetParentDirectory(virtualPath);

        foreach (VirtualFile file in parent.Files)
        {
            if (file.VirtualPath == virtualPath)
                return file;
        }

        return Previous.GetFile(virtualPath);
    }

    /// <summary>
    /// No dependency is returned for an archive item, so edits to the archive after startup are
    /// not picked up; other paths take the next provider's dependency, as they take its files.
    /// </summary>
    public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
    {
        if (!SearchFile(root, virtualPath))
            return Previous.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        return null;
    }

    /// <summary>
    /// Read may return fewer bytes than requested, so the loop continues from the current offset:
    /// for size 10, a read of 6 is followed by a read of 4 at offset 6. If the stream ends early,
    /// the remaining bytes stay zero.
    /// </summary>
    private byte[] ReadAllBytes(Stream stream, int size)
    {
        byte[] buffer = new byte[size];

        int numBytesToRead = size;
        int numBytesRead = 0;

        while (numBytesToRead > 0)
        {
            int n = stream.Read(buffer, numBytesRead, numBytesToRead);
            if (n == 0)
                break;
            numBytesRead += n;
            numBytesToRead -= n;
        }

        return buffer;
    }
}
