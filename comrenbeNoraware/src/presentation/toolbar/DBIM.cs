namespace com.renbeNor.aware.presentation.toolbar
{
    using System;

    /// <summary>Defines how the toolbar (desk band object) is displayed.</summary>
    [Flags]
    public enum DBIM : uint
    {
        /// <summary>The structure's ptMinSize member is valid.</summary>
        MINSIZE = 0x0001,

        /// <summary>The structure's ptMaxSize member is valid.</summary>
        MAXSIZE = 0x0002,

        /// <summary>The structure's ptIntegral member is valid.</summary>
        INTEGRAL = 0x0004,

        /// <summary>The structure's ptActual member is valid.</summary>
        ACTUAL = 0x0008,

        /// <summary>Window title member is valid.</summary>
        TITLE = 0x0010,

        /// <summary>dwModeFlags member is valid.</summary>
        MODEFLAGS = 0x0020,

        /// <summary>The band's background color member is valid.</summary>
        BKCOLOR = 0x0040
    }
}
