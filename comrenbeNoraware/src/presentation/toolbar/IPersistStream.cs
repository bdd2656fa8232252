namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Enables objects to be loaded and saved as a serial stream using it's COM object.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000109-0000-0000-C000-000000000046")]
    public interface IPersistStream
    {
        /// <summary>
        /// This repeats the inherited IPersist slot so the remaining methods line up with the COM
        /// vtable.
        /// </summary>
        void GetClassID(out Guid pClassID);

        void IsDirty();

        void Load([In, MarshalAs(UnmanagedType.Interface)] object pStm);

        void Save([In, MarshalAs(UnmanagedType.Interface)] object pStm, [In] bool fClearDirty);

        void GetSizeMax(out ulong pcbSize);
    }
}
