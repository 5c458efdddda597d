/*
 * Declares the dispatch-only shell item interface that Folder.ParseName returns and
 * Folder.GetDetailsOf accepts, exposing only its Name.
 */
namespace Shell32
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The FolderItem interface.
    /// </summary>
    [ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), DefaultMember("Name")]
    public interface FolderItem
    {
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        [DispId(0)]
        string Name
        {
            // DispId 0 makes Name the default member; strings cross as BSTR both ways.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            [DispId(0)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }
    }
}
