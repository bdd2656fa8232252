namespace com.renbeNor.aware.presentation.toolbar
{
    using System;

    /// <summary>
    /// Contains message information from a thread's message queue.
    /// </summary>
    public struct MSG
    {
        /// <summary>
        /// Field order matches the Win32 MSG layout. C# structs keep sequential layout by default.
        /// </summary>
        public IntPtr hwnd;
        public uint message;
        public uint wParam;
        public int lParam;
        public uint time;
        public POINT pt;
    }
}
