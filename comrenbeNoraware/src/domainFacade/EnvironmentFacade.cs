using System;
using System.Reflection;
using com.renbeNor.aware.domain;

namespace com.renbeNor.aware.domainFacade {
    /// <summary>
    /// Provides methods to find out system wide information.
    /// </summary>
    public class EnvironmentFacade {
        
        #region Constructor
        /// <summary>
        /// Private so the type is used only through its static members.
        /// </summary>
        private EnvironmentFacade() {}
        #endregion

        #region Properties

        /// <summary>
        /// Gets the assembly version for this module.
        /// </summary>
        public static Version AwareVersion {
            get {
                // Compared against the value given to AwareEnvironment.LoadedVersion, which must
                // not exceed it.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Gets the path to the search.dtd file (Util/search.dtd). This file is used to validate external XML
        /// sources.
        /// </summary>
        public static string ConfigValidationFile {
            get {
                return AwareEnvironment.ConfigValidationFile;
            }
        }

        public static string SearchSourcesFile {
            get {
                return AwareEnvironment.SearchSourcesFile;
            }
        }

        /// <summary>
        /// Gets the name of the report file the user entered on the command line
        /// with the report switch.
        /// </summary>
        public static string BatchReportFile {
            // Null when the switch was not given; empty when it was given without a value.
            get {
                return AwareEnvironment.CommandLine.ReportFile;
            }
        }

        /// <summary>
        /// Gets the name of the configuration file the user entered on the command line
        /// with the config switch.
        /// </summary>
        public static string BatchConfigFile {
            get {
                return AwareEnvironment.CommandLine.ConfigFile;
            }
        }

        /// <summary>
        /// Gets the path to the file storing the user's viewer history.
        /// </summary>
        public static string QueueFile {
            get {
                return AwareEnvironment.QueueFile;
            }
        }

        /// <summary>
        /// Gets the directory where Aware was installed.
        /// </summary>
        public static string InstallDirectory {
            get {
                return AwareEnvironment.InstallDirectory;
            }
        }

        /// <summary>
        /// Gets the user's main data directory.
        /// </summary>
        public static string DataDirectory {
            get {
                string dir = AwareEnvironment.DataDir;
                // Callers always receive a non-null string, even when the data path is null.
                if (dir == null) {
                    dir = string.Empty;
                }
                return dir;
            }
        }
        #endregion
    }
}
