namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Provide access to a service that is implemented by Microsoft® Internet Explorer, such as desk bands.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    public interface _IServiceProvider
    {
        /// <summary>
        /// guid names the service, and riid names the interface wanted from it. Failure HRESULTs
        /// surface as exceptions.
        /// </summary>
        void QueryService(ref Guid guid, ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out object Obj);
    }
}
