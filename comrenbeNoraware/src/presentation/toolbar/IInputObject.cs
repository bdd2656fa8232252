namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposed by objects that support keyboard selection when a menu band receives input focus.
    /// Router method.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("68284faa-6a48-11d0-8c78-00c04fd918b4")]
    public interface IInputObject
    {
        void UIActivateIO(int fActivate, ref MSG msg);

        /// <summary>
        /// PreserveSig keeps the raw HRESULT, so callers see 0 for S_OK and 1 for S_FALSE rather
        /// than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int HasFocusIO();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int TranslateAcceleratorIO(ref MSG msg);
    }
}
