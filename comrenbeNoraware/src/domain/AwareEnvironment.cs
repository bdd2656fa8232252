using System;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using com.renbeNor.aware.exceptions;
using com.renbeNor.aware.collections;
using com.renbeNor.aware.licensing;

namespace com.renbeNor.aware.domain {
    /// <summary>
    /// A static class which is responsible for setting up environment.  For
    /// the most part, it just tells you where files should be stored. Don't even
    /// try to create it because it is static entirely. :p
    /// </summary>
    public sealed class AwareEnvironment {

        #region Private Consts

        // The registry keys for Aware.
        private const string DATA_KEY = "Data";
        /// <summary>
        /// Registry value names read under the current-user product key; DATA_KEY and USER_KEY also
        /// name the folders used under the temp path in config mode.
        /// </summary>
        private const string USER_KEY = "User";
        private const string INSTALL_DIR_KEY = "InstallDir";

        // Other path bits of information.
        private const string NO_EXTRACT_FILE = "NoExtract.txt";
        private const string UTIL_DIR_NAME = "Util";
        private const string SEARCH_SOURCES_DIR = "SE";
        private const string SEARCH_SOURCES_FILE = "SearchSources.xml";
        private const string CONFIG_VALIDATION_FILE = "search.dtd";
        /// <summary>
        /// Leading and trailing spaces separate the original folder name from the timestamp, e.g.
        /// "Data" becomes "Data Backup 2002-4-10 15h46m0s".
        /// </summary>
        private const string BACKUP_DIR_NAME = " Backup ";

        // Keep records of the queue.
        private const string QUEUE_FILE = "viewer.queue";
        /// <summary>
        /// Private and throwing, so the type is used only through its static members.
        /// </summary>
        private AwareEnvironment() {
            throw new FatalException("AwareEnvironment constructor should never be called.");
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// This method generates a unique path name for the given parent path and file prefix, 
        /// so that files won't conflict when saving a temp file. :-) 
        /// </summary>
        /// <param name="files">Any existing cases insensitive files in the parent. This needs to be explicit
        /// because Win-95/98 don't technically have absolute case-insensitive directories, so a search of the directory
        /// could have duplicates. :-(</param>
        /// <param name="parent"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static string GetUniqueName(CaseInsensitiveHashlist files, string parent, string prefix) {
            string      fileWithoutExt  = null;
            string      ext             = null;
            int         count           = 0;
            bool        freshHash       = false;
            string      path            = null;

            // Make sure the statics are initialized.
            lock (_syncRoot) {
                if (!_staticsInitialized) {
                    InitializeStatics();
                }
            }

            // Make sure the arguments are good.
            FatalException.CheckNullArgs(parent, prefix);

            // If there is no hashlist of files, create one.
            if (files == null) {
                // A fresh list means the directory scan below is the only source of names, so a
                // duplicate found during the scan throws.
                files = new CaseInsensitiveHashlist();
            }
            
            // Generate the unique name.
            try {

                // Generate the hashlist of the existing directory contents.
                freshHash = files.Count == 0;
                if (Directory.Exists(parent)) {
                    foreach (string name in Directory.GetFileSystemEntries(parent)) {
                        string fileName = Path.GetFileName(name);
                        if (files.Contains(fileName)) {
                            if (freshHash) {
                                throw new FatalException("Duplicated directory/file " + fileName + " found");
                            }
                        }
                        else {
                            files.Add(fileName);
                        }
                    }
                }
                // Splits the prefix so the counter goes before the extension, e.g. "result.xml"
                // gives "result1.xml", "result2.xml" and so on.
                fileWithoutExt = Path.GetFileNameWithoutExtension(prefix);
                ext = Path.GetExtension(prefix);
                // With n known names at least one of the n+1 candidates is free, so stopping at
                // files.Count always yields an unused name.
                for (count = 0; count < files.Count; count++) {
                    string otherFile = fileWithoutExt + (count+1) + ext;
                    if (!files.Contains(otherFile)) {
                        break;
                    }
                }
                // An empty prefix yields bare numbers such as "1" and "2".
                path = Path.Combine(parent, fileWithoutExt + (count+1) + ext);
            }
            catch (ArgumentException e) {
                Log.GetInstance().LogWarning("Couldn't generate path name. " + e.GetType().Name + ": " + e.Message);
                throw new WarningException("Illegal path characters used.");
            }
            catch (System.Security.SecurityException e) {
                Log.GetInstance().LogWarning("Couldn't generate path name. " + e.GetType().Name + ": " + e.Message);
                throw new WarningException("Insufficient security permissions.");
            }
            catch (PathTooLongException e) {
                Log.GetInstance().LogWarning("Couldn't generate path name. " + e.GetType().Name + ": " + e.Message);
                throw new WarningException("Path was too long.");
            }
            catch (DirectoryNotFoundException e) {
                Log.GetInstance().LogWarning("Directory not found. " + e.GetType().Name + ": " + e.Message);
                throw new WarningException("Couldn't find directory.");
            }

            // Return the path name.
            return path;
        }

        /// <summary>
        /// This method generates a unique path name for the given parent file, and file name prefix, 
        /// without requiring a cache of all the caches case-insensitive file names. :-) 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetUniqueName(string parent, string prefix) {
            // Uses a new empty list, so names are taken only from the directory scan and a
            // case-only duplicate there is fatal.
            return GetUniqueName(new CaseInsensitiveHashlist(), parent, prefix);
        }

        /// <summary>
        /// This method generates a unique temporary file name. :-) It uses the
        /// <see cref="AwareEnvironment"/>.<see cref="TempDir"/> as the parent. If <paramref name="createFile"/>
        /// is true, then it also creates the file.
        /// </summary>
        /// <param name="prefix">The filename of the prefix you wish have the unique temp 
        /// tag placed after. It may include an extension. </param>
        /// <param name="createFile">True to create the file.</param>
        /// <returns>Returns a path to a temporary file. If <paramref name="createFile"/> is false,
        /// then no file is actually created at the specified path.</returns>
        public static string GetUniqueTempFilePath(string prefix, bool createFile) {
            // The lock spans naming and creation so two threads cannot be handed the same name;
            // creating the file reserves it for later callers.
            lock (_syncRoot) {
                string path = GetUniqueName(TempDir, prefix);
                if (createFile) {
                    // Creates an empty zero-length file and closes it at once.
                    using (FileStream writer = new FileStream(path, FileMode.Create)) {
                    }
                }
                return path;
            }
        }
     
        /// <summary>
        /// Converts an absolute path inside the user directory into
        /// one relative to the user directory.  If the path is not inside
        /// the user directory, then an exception is thrown.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string ToUserDirRelativePath(string path) {
            FatalException.CheckNullArgs(path);
            // Matches the user directory at the start, case-sensitively. A path outside it and outside
            // the data directory (one kept in an archive made under another user directory) is matched
            // at the first occurrence of the product path in it.
            int index = path.StartsWith(UserDir, StringComparison.Ordinal) ? UserDir.Length : -1;
            if (index < 0 && !path.StartsWith(DataDir, StringComparison.Ordinal)) {
                index = path.IndexOf(LicensingConsts.PRODUCT_PATH);
                index += index >= 0 ? LicensingConsts.PRODUCT_PATH.Length : 0;
            }
            if (index >= 0) {
                // The user directory itself maps to an empty string.
                if (index == path.Length) {
                    return "";
                }
                else if (path[index].Equals(Path.DirectorySeparatorChar)) {
                    return path.Substring(index+1);
                }
            }
            throw new FatalException(path + " is not in the Aware user dir");
        }

        /// <summary>
        /// Back up the user and data directories by renaming them the
        /// following:
        /// 
        /// Data -> Data Backup 2002-4-10 15h46m0s
        /// User -> User Backup 2002-4-10 15h46m0s
        /// 
        /// Fresh, empty user and data directories are created afterwards.
        /// </summary>
        public static void BackUpUserDataDirectories(out string newDataPath, out string newUserPath) {
            if (!_staticsInitialized) {
                InitializeStatics();
            }
            try{
                string currDataPath = DataDir;
                string currUserPath = UserDir;
              

                // temporarily back up the update directory
                string updateDirTempBackup = GetUniqueName(null, System.IO.Path.GetTempPath(), "");
                if(Directory.Exists(UpdateDir))// if there is a previous update dir exists
                    Directory.Move(UpdateDir, updateDirTempBackup); // tempory backup the update dir to the temp location

                // computer the new back up directories
                do {
                    string now = GetNowTime();
                    StringBuilder builder = new StringBuilder();
                    builder.Append(currDataPath);
                    builder.Append(BACKUP_DIR_NAME);
                    builder.Append(now);
                    newDataPath = builder.ToString();
                    builder = new StringBuilder();
                    builder.Append(currUserPath);
                    builder.Append(BACKUP_DIR_NAME);
                    builder.Append(now);
                    newUserPath = builder.ToString();
                }
                while (Directory.Exists(newUserPath) || Directory.Exists(newDataPath));
                
                // back up user directory
                Directory.Move(currUserPath, newUserPath);
                // The user folder is recreated at once so it exists again before the data folder
                // is moved.
                Directory.CreateDirectory(currUserPath);

                // back up data directory
                Directory.Move(currDataPath, newDataPath);
                
                // create data directory and its subdirectories
                Directory.CreateDirectory(currDataPath);
                // IndexDir, ExtractsDir and TempDir were fixed under the data path at
                // initialisation, so they point into the new, empty data folder.
                Directory.CreateDirectory(IndexDir);
                Directory.CreateDirectory(ExtractsDir);
                // Must run after the extracts folder exists, since it creates the file inside it.
                CreateNoExtractFile();
                Directory.CreateDirectory(TempDir);

                // if there is a previous update dir exists move it to be inside the data directory
                if(Directory.Exists(updateDirTempBackup))
                    Directory.Move(updateDirTempBackup, UpdateDir);

            }
            catch (Exception e) {
                // Any failure midway leaves the folders partly moved; the original error is
                // wrapped and rethrown as fatal.
                Log.GetInstance().LogError("Cannot back up user and data directories: " + e.Message);
                throw new FatalException("Cannot back up user and data directories: " + e.Message, e);
            }
        }

        /// <summary>
        /// Create the NoExtract file in the Extract directory if it doesn't
        /// exist, and set the file's attributes so it is read-only.
        /// </summary>
        /// <returns></returns>
        private static string CreateNoExtractFile() {
            // Make sure statics are initialized.
            if (!_staticsInitialized) {
                InitializeStatics();
            }

            // Compute the full name of the file.
            string name = Path.Combine(_extractsDir, NO_EXTRACT_FILE);
            // Existing files are left untouched, including their attributes.
            if (!File.Exists(name)) {
                File.Create(name).Close();
                // The file is made read-only, which is why RemoveAllAttributes must run before
                // recursive deletes of the data folder.
                File.SetAttributes(name, FileAttributes.ReadOnly);
            }
            return name;
        }


        /// <summary>
        /// Return the current time as a string.
        /// </summary>
        private static string GetNowTime() {
            // Uses local time without zero padding, e.g. 2002-4-10 15h46m0s, so names do not sort
            // in time order.
            DateTime now = DateTime.Now;
            StringBuilder builder = new StringBuilder();
            builder.Append(now.Year);
            builder.Append("-");
            builder.Append(now.Month);
            builder.Append("-");
            builder.Append(now.Day);
            builder.Append(" ");
            builder.Append(now.Hour);
            builder.Append("h");
            builder.Append(now.Minute);
            builder.Append("m");
            builder.Append(now.Second);
            builder.Append("s");
            return builder.ToString();
        }

        /// <summary>
        /// This recursive method goes through the directory picking
        /// all files and setting their attributes to normal. It also recurses
        /// over all sub directories.
        /// </summary>
        private static void RemoveAllAttributes(string dir) {
            // A missing folder is ignored rather than raising an error.
            if (!Directory.Exists(dir)) {
                return;
            }
            foreach (string file in Directory.GetFiles(dir)) {
                // Clears read-only flags so Directory.Delete with recursion does not fail on files
                // such as the NoExtract marker.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            foreach (string d in Directory.GetDirectories(dir)) {
                RemoveAllAttributes(d);
            }
        }

        #endregion

        #region Private Static Methods
        /// <summary>
        /// Initializes all the static variables.
        /// </summary>
        private static void InitializeStatics() {

            // Prevent static initializer from being called again.
            _staticsInitialized = true;

            // Initialize all the simple directories.
            InitializeAwareDirectories();
        }
        
        /// <summary>
        /// Initializes the user, data, temp, (and associated) directories.
        /// </summary>
        private static void InitializeAwareDirectories() {
            InitializeInstallDirectory();

            // Fallback values used if the registry or directory setup below throws before
            // assigning the real paths.
            _tempDir        = Environment.CurrentDirectory;
            _dataDir        = Environment.CurrentDirectory;
            _userDir        = Environment.CurrentDirectory;
            _extractsDir    = Environment.CurrentDirectory;
            _cmdLine        = new CommandLine();
            _findIndexDir   = Environment.CurrentDirectory;

            // Try to get extract directory out of the registry.
            try {
                string userDir = null;
                string dataDir = null;
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicensingConsts.PRODUCT_SUBKEY)) {
                    // Initialize the paths to the existing registry paths.
                    if (key != null) {
                        userDir = (string)key.GetValue(USER_KEY);
                        dataDir = (string)key.GetValue(DATA_KEY);
                    }
                    // Parsing happens here so the config switch can redirect all folders before
                    // any are created.
                    _cmdLine.Parse(Environment.GetCommandLineArgs());

                    /////////////////////////////////
                    // Determine the User directory.

                    //--- Is there a config switch?
                    if (_cmdLine.ConfigFile != null) {
                        // A config switch selects a throwaway tree under the system temp path,
                        // which is wiped on every start.
                        _userDir = Path.GetTempPath() + 
                                   LicensingConsts.PRODUCT_PATH + 
                                   Path.DirectorySeparatorChar + 
                                   USER_KEY;
                        _dataDir = Path.GetTempPath() + 
                                   LicensingConsts.PRODUCT_PATH + 
                                   Path.DirectorySeparatorChar + 
                                   DATA_KEY;
                        // Delete what is in the user directory, and then remove it as well.
                        if (Directory.Exists(_userDir)) {
                            RemoveAllAttributes(_userDir);
                            Directory.Delete(_userDir, true);
                        }
                        // Delete what is in the data directory and sub directories, and then remove it as well.
                        if (Directory.Exists(_dataDir)) {
                            RemoveAllAttributes(_dataDir);
                            Directory.Delete(_dataDir, true); 
                        }
                    }
                    //--- Is there already a path in the registry?
                    else if (userDir != null && dataDir != null) {
                        _userDir = userDir;
                        _dataDir = dataDir;
                    }
                    //--- Create the default User/Data directory.
                    else {
                        // Default user files go under Documents and data files under the roaming
                        // application data folder.
                        _userDir =  Environment.GetFolderPath(Environment.SpecialFolder.Personal) + 
                                    Path.DirectorySeparatorChar + 
                                    LicensingConsts.PRODUCT_PATH;
                        _dataDir =  Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + 
                                    Path.DirectorySeparatorChar + 
                                    LicensingConsts.PRODUCT_PATH;
                    }

                    // Set the sub directories.
                    _tempDir        = Path.Combine(_dataDir, "Temp");
                    _extractsDir    = Path.Combine(_dataDir, "Extracts");
                    _findIndexDir   = Path.Combine(_dataDir, "LocalIndex");

                    // Create all the directories
                    Directory.CreateDirectory(_userDir);
                    Directory.CreateDirectory(_dataDir);
                    Directory.CreateDirectory(_tempDir);
                    Directory.CreateDirectory(_extractsDir);
                    Directory.CreateDirectory(_findIndexDir);
                    
                    // Create the "don't extract" file.
                    CreateNoExtractFile();
                }
            }
            catch (Exception e) {
                // Any failure here is fatal; the fallback paths assigned above remain in place.
                throw new FatalException("Could not create the Aware directories", e);
            }
        }

        /// <summary>
        /// Initializes the installation path to the location where Aware was installed.
        /// </summary>
        private static void InitializeInstallDirectory() {
            _installDir =   null;
            try {
                // The install path comes from the machine-wide key, not the per-user one, and
                // stays null if the key or value is missing.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicensingConsts.PRODUCT_SUBKEY)) {
                    // Initialize the paths to the existing registry paths.
                    if (key != null) {
                        _installDir = (string)key.GetValue(INSTALL_DIR_KEY);
                    }
                }
            }
            catch (Exception e) {
                throw new FatalException("Could not create the Install directories", e);
            }
        }
        #endregion

        #region Public Static Properties

        /// <summary>
        /// Gets or sets the loaded version of the application. This
        /// value is valid only during loading. It is set to null when
        /// the loaded version is not in effect.
        /// </summary>
        public static Version LoadedVersion {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    // Null means no load is under way, so reading outside a load is a fatal error.
                    if (_loadedVersion == null) {
                        throw new FatalException("Loaded version is only valid during loading.");
                    }
                    return _loadedVersion;
                }
            }
            set {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    // Null is allowed and ends the loading window; a version newer than this
                    // assembly is refused.
                    if (value != null && value > Assembly.GetExecutingAssembly().GetName().Version) {
                        throw new FatalException("Cannot set loaded version to be greater than the current assembly version.");
                    }
                    _loadedVersion = value;
                }
            }
            
        }

        /// <summary>
        /// A read-only method to grap the location of
        /// the users directory, which is where user specific files are
        /// put.
        /// </summary>
        public static string UserDir {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _userDir;
                }
            }
        }

        /// <summary>
        /// A read-only method returning the user's main data directory,
        /// which holds the temp, extracts and index directories.
        /// </summary>
        public static string DataDir {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _dataDir;
                }
            }
        }

        public static string UpdateDir {
            get {
                // Holds no lock of its own; it relies on DataDir's lazy initialisation.
                return Path.Combine(DataDir, SEARCH_SOURCES_DIR);
            }
        }

        /// <summary>
        /// A read-only method returning the directory used to store
        /// temporary files generated during the course of execution.
        /// Examples include index used for search results.
        /// It was refactored from being individual directories under each
        /// search to be one big directory across all the searches.
        /// </summary>
        public static string TempDir {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _tempDir;
                }
            }
        }
        
        /// <summary>
        /// A read-only method returning the directory used to store
        /// temporary files on which locally indexed search index is performed.
        /// </summary>
        public static string ExtractsDir {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _extractsDir;
                }
            }
        }
        
        /// <summary>
        /// A read-only method to grap the location of
        /// the NoExtract.txt file, which is stored in the
        /// extracts directory.
        /// </summary>
        public static string NoExtractFile {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return Path.Combine(_extractsDir, NO_EXTRACT_FILE);
                }
            }
        }

        /// <summary>
        /// A read-only method returning the Util directory beneath the
        /// application's base directory.
        /// </summary>
        public static string UtilDir {
            get {
                lock (_syncRoot) {
                    // Independent of the registry and statics; based only on the application base
                    // folder.
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UTIL_DIR_NAME);
                }
            }
        }

        /// <summary>
        /// Returns the path to the viewer.queue file. The queue
        /// is used to store the user's viewer history. It is useful
        /// to have persistent storage of this information to allow
        /// the user to be able to later undelete something they didn't
        /// mean to delete.
        /// </summary>
        public static string QueueFile{
            get {
                lock (_syncRoot) {
                    return Path.Combine(DataDir, QUEUE_FILE);
                }
            }
        }

        /// <summary>
        /// Gets the path to the search.dtd file (Util/search.dtd). This file is used to validate external XML
        /// configuration files.
        /// </summary>
        public static string ConfigValidationFile {
            get {
                lock(_syncRoot) {
                    return Path.Combine(UtilDir, CONFIG_VALIDATION_FILE);
                }
            }
        }

        public static string SearchSourcesFile {
            get {
                return Path.Combine(UpdateDir, SEARCH_SOURCES_FILE);
            }
        }

        /// <summary>
        /// Reading this forces initialisation, which parses the process command line.
        /// </summary>
        public static CommandLine CommandLine {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _cmdLine;
                }
            }
        }

        
        /// <summary>
        /// A read-only method returning the directory used to store
        /// FindIndex file.
        /// </summary>
        public static string IndexDir {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _findIndexDir;
                }
            }
        }

        public static string InstallDirectory {
            get {
                lock (_syncRoot) {
                    if (!_staticsInitialized) {
                        InitializeStatics();
                    }
                    return _installDir;
                }
            }
        }
        #endregion

        #region Statics

        // Where the user specific files are stored.
        static string _userDir = null;

        // Where the user's data files are stored.
        static string _dataDir = null;

        // Where the temporary files are stored.
        static string _tempDir = null;

        // Where all text-represented extracts are stored.
        static string _extractsDir = null;

        // Where Aware was installed.
        static string _installDir = null;

        // The loaded version.
        static Version _loadedVersion = null;

        // The command line entered.
        static CommandLine _cmdLine = null;

        // Flag for the static variables.
        static bool _staticsInitialized = false;

        // Where the Aware index searches get stored.
        static string _findIndexDir = null;

        // Synchronizer for static method calls.
        static object _syncRoot = new Object();
        #endregion
    }
}
