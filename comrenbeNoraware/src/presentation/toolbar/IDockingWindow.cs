namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposed by docking window objects. It contains the methods used by the container to show and hide a docking window, and to resize it when the frame window changes size.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("012dd920-7b26-11d0-8ca9-00a0c92dbfe8")]
    public interface IDockingWindow
    {
        /// <summary>
        /// Order mirrors the vtable, with IOleWindow's two methods first. Moving or removing a slot
        /// misroutes every later method.
        /// </summary>
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp([In]bool fEnterMode);

        void ShowDW([In]bool fShow);

        void CloseDW([In]uint dwReserved);

        void ResizeBorderDW(IntPtr prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)]object punkToolbarSite, bool fReserved);
    }
}
