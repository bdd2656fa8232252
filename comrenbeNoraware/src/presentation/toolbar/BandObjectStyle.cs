namespace com.renbeNor.aware.presentation.toolbar
{
    using System;

    /// <summary>Multiple options can be specified by adding the option values together.</summary>
    [Flags]
    [Serializable]
    public enum BandObjectStyle : uint
    {
        /// <summary>The vertical style.</summary>
        Vertical = 0x0001,

        /// <summary>The horizontal style.</summary>
        Horizontal = 0x0002,

        /// <summary>The explorer toolbar.</summary>
        ExplorerToolbar = 0x0004,

        /// <summary>The taskbar toolbar.</summary>
        TaskbarToolBar = 0x0008,
    }
}
