namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Sends back the CLSID of an Aware Toolbar object that supports persistent storage.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010c-0000-0000-C000-000000000046")]
    public interface IPersist
    {
        /// <summary>
        /// This single method occupies the first slot after IUnknown.
        /// </summary>
        void GetClassID(out Guid pClassID);
    }
}
