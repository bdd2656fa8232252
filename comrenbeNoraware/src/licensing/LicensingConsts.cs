/*
 * Holds the product path fragment and the registry subkey built from it, both joined with the
 * platform directory separator.
 */
using System.IO;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.licensing {
    /// <summary>
    /// Defines constants for licensing operations
    /// </summary>
    public class LicensingConsts {
        public static readonly string PRODUCT_PATH = "RenbeNor" + Path.DirectorySeparatorChar + "Aware";
        /// <summary>
        /// Opened under the current-user and local-machine registry hives to read the user, data
        /// and install directories.
        /// </summary>
        public static readonly string PRODUCT_SUBKEY = "SOFTWARE" + Path.DirectorySeparatorChar + PRODUCT_PATH;
    }
}
