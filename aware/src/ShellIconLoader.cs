/*
 * Loads the shell's icon for a file extension through SHGetFileInfo, wraps the returned native
 * handle in a managed Icon, and frees both through the standard dispose pattern. The constructor
 * does all the work, and the two properties only expose its results, throwing once the object has
 * been disposed.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

public class ShellIconLoader : IDisposable {
    private string extension;
    private Icon icon;
    private IntPtr iconHandle;

    [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
    private static extern int SHGetFileInfo(
        string pszPath,
        uint dwFileAttributes,
        ref ShellFileInfo psfi,
        int cbFileInfo,
        uint uFlags
    );

    [DllImport("User32.dll", EntryPoint = "DestroyIcon")]
    private static extern void DestroyIcon(IntPtr hIcon);

    private bool disposed = false;

    /// <summary>
    /// The sequential layout and fixed string lengths must mirror the native structure
    /// SHGetFileInfo fills, or the marshaller would read fields from the wrong offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct ShellFileInfo {
        public IntPtr Handle;
        public int IconIndex;
        public int Attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string TypeName;
    }

    public ShellIconLoader(string extension, uint flags) {
        ValidationException.RequireNonNull(new object[] { extension });
        if (!extension.StartsWith(StringDecoder.Decode("t")) && extension != string.Empty) {
            throw new ValidationException(".");
        }
        this.extension = extension;
        iconHandle = IntPtr.Zero;

        ShellFileInfo fileInfo = new ShellFileInfo();
        // The byte size is passed so the native call knows how large the buffer it writes into is.
        int cbFileInfo = Marshal.SizeOf(fileInfo);
        // Caller flags are combined with a fixed flag rather than replacing it, and only the
        // extension string is passed as the path.
        int result = SHGetFileInfo(extension, 0x00000080, ref fileInfo, cbFileInfo, 0x00000010 | flags);

        // On a zero result the icon stays null and the handle stays zero, so Icon returns null and
        // Dispose destroys nothing.
        if (result != 0) {
            iconHandle = fileInfo.Handle;
            icon = Icon.FromHandle(fileInfo.Handle);
        }
    }

    public ShellIconLoader(string extension) : this(extension, 0x00000101) { }

    ~ShellIconLoader() {
        Dispose(false);
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
        if (!disposed) {
            // The managed Icon is disposed only on an explicit Dispose call; the finalizer path
            // frees just the native handle.
            if (disposing) {
                // Dispose of managed resources if any
                if (icon != null) {
                    icon.Dispose();
                }
            }

            if (iconHandle != IntPtr.Zero) {
                DestroyIcon(iconHandle);
            }
        }
        // Setting the flag here makes every later Dispose call a no-op.
        disposed = true;
    }

    public string Extension {
        get {
            if (disposed) {
                throw new ObjectDisposedException(GetType().Name);
            }
            return extension;
        }
    }

    public Icon Icon {
        get {
            if (disposed) {
                throw new ObjectDisposedException(GetType().Name);
            }
            return icon;
        }
    }
}
