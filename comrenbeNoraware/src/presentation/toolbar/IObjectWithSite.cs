namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides a generic and efficient site pointer mechanism for objects.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352")]
    public interface IObjectWithSite
    {
        /// <summary>
        /// The host passes its site here, and passes null when detaching the object.
        /// </summary>
        void SetSite([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);

        void GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvSite);
    }
}
