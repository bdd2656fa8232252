namespace com.renbeNor.aware.presentation.toolbar
{
    /// <summary>
    /// Defines the x- and y-coordinates of a point.
    /// </summary>
    public struct POINT
    {
        /// <summary>
        /// These are two 32-bit ints, x then y, matching the Win32 POINT layout.
        /// </summary>
        public int x;
        public int y;
    }
}
