namespace com.renbeNor.aware.presentation.toolbar
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposed by Microsoft® Internet Explorer. An input object window calls the IInputObjectSite::OnFocusChangeIS method to inform Internet Explorer that it has gained or lost the input focus.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("f1db8392-7331-11d0-8c99-00a0c92dbfe8")]
    public interface IInputObjectSite
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT as an int instead of throwing on failure codes.
        /// </summary>
        [PreserveSig]
        int OnFocusChangeIS([MarshalAs(UnmanagedType.IUnknown)] object punkObj, int fSetFocus);
    }
}
