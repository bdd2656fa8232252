using System;

namespace com.renbeNor.aware.exceptions {
    /// <summary>
    /// Storage for a warning exception, which is one that should
    /// cause the system to go on usuall but log a warning.
    /// </summary>
    public sealed class WarningException : AwareException {
        
        #region Constructor

        /// <summary>
        /// Constructs a default WarningException.
        /// </summary>
        public WarningException() : base(DEFAULT_MESSAGE) {}

        /// <summary>
        /// Constructs a WarningException with a message.
        /// </summary>
        /// <param name="message"></param>
        public WarningException(string message) : base(message) {}

        /// <summary>
        /// Convenience constructor known to be caused by feature being disabled
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isBecauseFeatureDisabled"></param>
        public WarningException(string message, bool isBecauseFeatureDisabled) : this(message) {
            // The category changes only when the flag is true; otherwise the default category is
            // kept.
            _featureDisabled = isBecauseFeatureDisabled;
            if (_featureDisabled) {
                _category = FEATURE_DISABLED_CATEGORY;
            }
        }

        /// <summary>
        /// Constructs a WarningException with a custom category and message.
        /// </summary>
        /// <param name="message"></param>
        public WarningException(string category, string message) : this(message) {
            _category = category;
        }

        /// <summary>
        /// Constructs a WarningException which wraps
        /// another exception.
        /// </summary>
        public WarningException(string message, Exception e) : base(string.Format(message, e.Message), e) {
            // Skip this log warning if the exception is already a WarningException.
            if (e is WarningException) {
                return;
            }
            // Logged at info level, not as a warning; wrapping another WarningException skips the
            // log entirely.
            Log.GetInstance().LogInfo("Undiagnosed exception caught and folded into a warning. (" + e.Message + ")");
        }
        /// <summary>
        /// Constructs a WarningException with a custom category and message, which wraps
        /// another exception.
        /// </summary>
        public WarningException(string category, string message, Exception e) : this(message, e) {
            _category = category;
        }
        
        #endregion

        #region Properties
        public string Category {
            get {
                return _category;
            }
        }

        public bool FeatureDisabled {
            get {
                return _featureDisabled;
            }
        }

        #endregion
        #region Data members

        /// <summary>
        /// Constructors that chain to another set the category after it, so the most specific
        /// category is the one kept.
        /// </summary>
        private string _category = DEFAULT_CATEGORY;
        private bool _featureDisabled = false;
        #endregion  
        #region Static Fields
        private const string DEFAULT_MESSAGE = "A generic warning was signaled.";
        private const string DEFAULT_CATEGORY = "Aware Warning";
        private const string FEATURE_DISABLED_CATEGORY = "Feature Disabled";
        #endregion
    }
}
