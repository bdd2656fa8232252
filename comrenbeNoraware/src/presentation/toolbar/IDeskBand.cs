namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Used with GetBandInfo to retrieve information about a band object (a Windows Explorer bar or menu band).</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC")]
    public interface IDeskBand
    {
        /// <summary>
        /// Methods are declared in vtable order, with the inherited IOleWindow and IDockingWindow
        /// slots first. Reordering them shifts every later call.
        /// </summary>
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp([In] bool fEnterMode);

        void ShowDW([In] bool fShow);

        void CloseDW([In] uint dwReserved);

        void ResizeBorderDW(IntPtr prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)] object punkToolbarSite, bool fReserved);

        void GetBandInfo(uint dwBandID, uint dwViewMode, ref DESKBANDINFO pdbi);
    }
}
