namespace Shell32
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Folder interface.
    /// </summary>
    [ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), DefaultMember("Title")]
    public interface Folder
    {
        /// <summary>
        /// Gets the Title.
        /// </summary>
        [DispId(0)]
        string Title
        {
            // The title comes back as a BSTR, which the marshaler turns into a managed string.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
        }

        /// <summary>
        /// The ParseName.
        /// </summary>
        /// <param name="bName">The bName<see cref="string"/>.</param>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020005)]
        FolderItem ParseName([In, MarshalAs(UnmanagedType.BStr)] string bName);

        /// <summary>
        /// The GetDetailsOf.
        /// </summary>
        /// <param name="vItem">The vItem<see cref="object"/>.</param>
        /// <param name="iColumn">The iColumn<see cref="int"/>.</param>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020009)]
        string GetDetailsOf([In, MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
    }
}
