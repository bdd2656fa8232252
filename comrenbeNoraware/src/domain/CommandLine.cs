using System;
using System.Collections.Specialized;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.domain {
    /// <summary>
    /// A class which parses command line switches entered on a
    /// command line. Currently it provides report, config and LogLevel switches.
    /// </summary>
    public class CommandLine {

        #region Private Consts
        /// <summary>
        /// Switch names are matched without the leading dash; StringDictionary ignores case in
        /// keys.
        /// </summary>
        private const string REPORT_FILE_SWITCH = "report";
        private const string CONFIG_FILE_SWITCH = "config";
        private const string LOG_LEVEL_SWITCH = "LogLevel";
        #endregion

        #region Constructor
        public CommandLine() {
            _switches = new StringDictionary();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Parse the command line arguments, presumably from
        /// <see cref="Environment.CommandLine"/>.
        /// </summary>
        /// <param name="args"></param>
        public void Parse(string[] args) {
            // Loop through, ignoring the first elemnet in the
            // array.
            lock(_switches.SyncRoot) {
                FatalException.CheckNullArgs(args);
                _switches.Clear();
                // Starts at 1 because element 0 of Environment.GetCommandLineArgs is the program
                // path.
                for (int i = 1; i < args.Length; i++) {                
                    // See if the element starts with a - character.
                    if (args[i].StartsWith("-")) {

                        string name = args[i].Substring(1);
                        string val = string.Empty;

                        // See if the next element exists. If so, then
                        // make sure it does not start with a - character.
                        if (i+1 < args.Length && !args[i+1].StartsWith("-")) {
                            val = args[i+1];
                            i++;
                        }
                        // By doing it this way, we can use the same switch
                        // more than once; duplicates are just overridden.
                        _switches[name] = val;
                    }
                }
            }
        }
        #endregion

        #region Properties

        public string ConfigFile {
            get {
                return this[CONFIG_FILE_SWITCH];
            }
        }

        public string ReportFile {
            get {
                return this[REPORT_FILE_SWITCH];
            }
        }

        public string LogLevel {
            get {
                return this[LOG_LEVEL_SWITCH];
            }
        }

        #endregion

        #region Private Properties

        private string this[string switchName] {
            get {
                lock(_switches.SyncRoot) {
                    // Returns null for a switch that was never given, distinct from the empty
                    // string stored for a switch with no value.
                    return _switches[switchName];
                }
            }
        }

        #endregion

        #region Data Memebers

        private StringDictionary _switches;

        #endregion
        
        
    }
}
