/*
 * Mirrors the shell's desk band info structure in sequential Unicode layout, so it can be passed
 * by ref through IDeskBand.GetBandInfo; dwMask's DBIM flags say which members hold valid values.
 */
namespace com.renbeNor.aware.presentation.toolbar
{
    using System.Drawing;
    using System.Runtime.InteropServices;

    /// <summary>Stores information for the the desk band (toolbar) window.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DESKBANDINFO
    {
        public DBIM dwMask;
        public Point ptMinSize;
        public Point ptMaxSize;
        public Point ptIntegral;
        public Point ptActual;
        /// <summary>
        /// Marshaled inline as a fixed 255-character buffer rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string wszTitle;
        public uint dwModeFlags;
        public int crBkgnd;
    }
}
