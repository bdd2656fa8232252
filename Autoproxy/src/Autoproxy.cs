/*
 * Asks WinHTTP which proxy a PAC script chooses for a URL, using P/Invoke calls. OpenSession must
 * run first: it opens the session handle and copies the script address into unmanaged memory.
 * GetProxyForUrl reads both on each call. CloseSession is the only code that frees them, so
 * callers must call it; OpenSession calls it too, so reopening releases the earlier state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
namespace Autoproxy
{
    public class AutoProxy
    {
        /// <summary>
        /// winhttp.h values: access type 1 means no proxy and 3 marks an answer naming proxies.
        /// Flag 2 makes WinHttpGetProxyForUrl run the script at lpszAutoConfigUrl instead of
        /// auto-detecting one.
        /// </summary>
        private const uint WINHTTP_ACCESS_TYPE_NO_PROXY = 1;
        private const uint WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3;
        private const uint WINHTTP_AUTOPROXY_CONFIG_URL = 2;

        private unsafe ushort* _szUserAgent;
        /// <summary>
        /// A CoTaskMem copy owned by this object, because the options struct keeps only a pointer
        /// across calls; null means none.
        /// </summary>
        private unsafe ushort* _szAutoConfigUrl;
        /// <summary>
        /// The WinHTTP session handle; null means no session is open.
        /// </summary>
        private unsafe void* _hHttpSession;

        /// <summary>
        /// Opens a WinHTTP session under the user agent and keeps the address of the auto-config
        /// (PAC) script that GetProxyForUrl asks; a session open before is closed first.
        /// </summary>
        public void OpenSession(string userAgent, string autoConfigUrl)
        {
            unsafe
            {
                this.CloseSession();
                // fixed pins the UTF-16, null-terminated string only for this block, which covers
                // the native call.
                fixed (char* agent = userAgent)
                {
                    // The session itself fetches the script directly, never through a proxy.
                    this._hHttpSession = NativeMethods.WinHttpOpen((ushort*)agent, WINHTTP_ACCESS_TYPE_NO_PROXY, null, null, 0);
                }
                if (this._hHttpSession == null)
                {
                    // The parameterless Win32Exception reads the last Win32 error, which
                    // SetLastError on WinHttpOpen keeps. The URL is not copied then, so both
                    // fields stay null.
                    throw new System.ComponentModel.Win32Exception();
                }
                // Copied rather than pinned, since the pointer must stay valid after this method
                // returns.
                this._szAutoConfigUrl = (ushort*)System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(autoConfigUrl).ToPointer();
            }
        }

        /// <summary>
        /// Asks the auto-config script which proxy serves the URL: its "host:port" list, or null for
        /// a direct connection, also when the script can't be had or read.
        /// </summary>
        public string GetProxyForUrl(string url)
        {
            unsafe
            {
                // Zeroed structs leave the unused and reserved fields at 0, and the info pointers
                // null so the frees below are skipped when nothing is returned.
                WINHTTP_AUTOPROXY_OPTIONS options = new WINHTTP_AUTOPROXY_OPTIONS();
                WINHTTP_PROXY_INFO info = new WINHTTP_PROXY_INFO();
                int found;
                string proxy = null;
                options.dwFlags = WINHTTP_AUTOPROXY_CONFIG_URL;
                options.lpszAutoConfigUrl = this._szAutoConfigUrl;
                // A nonzero value lets WinHTTP answer a credentials challenge from the script
                // server with the user's logon.
                options.fAutoLogonIfChallenged = 1;
                fixed (char* target = url)
                {
                    found = NativeMethods.WinHttpGetProxyForUrl(this._hHttpSession, (ushort*)target, &options, &info);
                }
                // A nonzero result means success. A direct answer, a failure or a missing string
                // each leave proxy null.
                if (found != 0 && info.dwAccessType == WINHTTP_ACCESS_TYPE_NAMED_PROXY && info.lpszProxy != null)
                {
                    // lstrlenW counts UTF-16 units up to the terminator, so the copy has no
                    // trailing null.
                    proxy = new string((char*)info.lpszProxy, 0, NativeMethods.lstrlenW(info.lpszProxy));
                }
                // WinHTTP hands the strings over; they go back through GlobalFree.
                if (info.lpszProxy != null)
                {
                    // Freed whether or not it was read; the managed copy doesn't depend on it.
                    NativeMethods.GlobalFree(info.lpszProxy);
                }
                if (info.lpszProxyBypass != null)
                {
                    // The bypass list is never returned, only released.
                    NativeMethods.GlobalFree(info.lpszProxyBypass);
                }
                return proxy;
            }
        }

        public void CloseSession()
        {
            unsafe
            {
                // The null checks and resets make a second call, or one before OpenSession, do
                // nothing.
                if (this._hHttpSession != null)
                {
                    NativeMethods.WinHttpCloseHandle(this._hHttpSession);
                    this._hHttpSession = null;
                }
                if (this._szAutoConfigUrl != null)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(new IntPtr(this._szAutoConfigUrl));
                    this._szAutoConfigUrl = null;
                }
            }
        }
    }
    /// <summary>
    /// Of these declarations, AutoProxy calls only WinHttpOpen, WinHttpGetProxyForUrl,
    /// WinHttpCloseHandle, lstrlenW and GlobalFree.
    /// </summary>
    unsafe class NativeMethods
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)][SuppressUnmanagedCodeSecurity] public static extern int CoInitialize(void* reserved);
        [DllImport("winhttp.dll")][SuppressUnmanagedCodeSecurity] public static extern int WinHttpCloseHandle(void* handle);
        [DllImport("kernel32.dll")][SuppressUnmanagedCodeSecurity] public static extern void* GlobalFree(void* memory);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)][SuppressUnmanagedCodeSecurity] public static extern void delete(void* pointer);
        [DllImport("kernel32.dll")][SuppressUnmanagedCodeSecurity] public static extern ushort* lstrcpyW(ushort* target, ushort* source);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)][SuppressUnmanagedCodeSecurity] public static extern void* @new(uint size);
        [DllImport("winhttp.dll", SetLastError = true)][SuppressUnmanagedCodeSecurity] public static extern int WinHttpGetProxyForUrl(void* session, ushort* url, WINHTTP_AUTOPROXY_OPTIONS* options, WINHTTP_PROXY_INFO* proxyInfo);
        [DllImport("kernel32.dll")][SuppressUnmanagedCodeSecurity] public static extern int lstrlenW(ushort* text);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)][SuppressUnmanagedCodeSecurity] public static extern void CoUninitialize();
        [DllImport("winhttp.dll", SetLastError = true)][SuppressUnmanagedCodeSecurity] public static extern void* WinHttpOpen(ushort* userAgent, uint accessType, ushort* proxyName, ushort* proxyBypass, uint flags);
    }
    /// <summary>
    /// WinHTTP auto-proxy request options (winhttp.h).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WINHTTP_AUTOPROXY_OPTIONS
    {
        /// <summary>
        /// Sequential layout with this field order and these types mirrors the native struct, so
        /// WinHTTP finds each member at its offset. Reordering or resizing a field breaks the call.
        /// </summary>
        public uint dwFlags;
        public uint dwAutoDetectFlags;
        public ushort* lpszAutoConfigUrl;
        public void* lpvReserved;
        public uint dwReserved;
        public int fAutoLogonIfChallenged;
    }
    /// <summary>
    /// WinHTTP proxy answer (winhttp.h).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct WINHTTP_PROXY_INFO
    {
        /// <summary>
        /// Only when this is 3 does lpszProxy hold the proxy list that GetProxyForUrl returns.
        /// </summary>
        public uint dwAccessType;
        public ushort* lpszProxy;
        public ushort* lpszProxyBypass;
    }
}
