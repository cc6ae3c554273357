/*
 * Holds one directory's in-memory listing of archive entries, which the provider builds item by
 * item. Each added item lands in the general child list and in exactly one of the file or
 * directory lists.
 */
using System.Collections.Generic;
using System.Web.Hosting;
using System.Collections;
using System.Runtime.Remoting.Contexts;

public class ZipVirtualDirectory : VirtualDirectory
{
    private List<VirtualFileBase> items = new List<VirtualFileBase>();
    private List<VirtualFile> files = new List<VirtualFile>();
    private List<VirtualDirectory> directories = new List<VirtualDirectory>();

    private string name;

    public override IEnumerable Files
    {
        get
        {
            return files;
        }
    }

    public override IEnumerable Children
    {
        get
        {
            return items;
        }
    }

    public override IEnumerable Directories
    {
        get
        {
            return directories;
        }
    }

    public override string Name
    {
        get
        {
            return base.Name;
        }
    }

    public ZipVirtualDirectory(string name)
        : base(name)
    {
        this.name = name;
    }

    /// <summary>
    /// The three lists are handed out as they are, so the Files, Directories and Children
    /// enumerations show items added later. An item whose IsDirectory is true must be a
    /// VirtualDirectory, and any other item a VirtualFile; otherwise a null is stored.
    /// </summary>
    public void AddVirtualItem(VirtualFileBase item)
    {
        items.Add(item);
        if (item.IsDirectory)
            directories.Add(item as VirtualDirectory);
        else
            files.Add(item as VirtualFile);
    }
}
