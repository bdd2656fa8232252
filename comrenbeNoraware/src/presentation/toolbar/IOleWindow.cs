namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Provides methods that allow an in-place object to get information about its window.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000114-0000-0000-C000-000000000046")]
    public interface IOleWindow
    {
        /// <summary>
        /// Slot order is fixed by the COM vtable, so these two methods must stay first.
        /// </summary>
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp([In] bool fEnterMode);
    }
}
