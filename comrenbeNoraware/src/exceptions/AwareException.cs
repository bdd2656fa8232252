using System;

namespace com.renbeNor.aware.exceptions {
    /// <summary>
    /// A <see cref="AwareException"/> is a base class for all exceptions thrown in the Aware system.
    /// </summary>
    public abstract class AwareException : ApplicationException {

        #region Constructor
        /// <summary>
        /// Abstract base for both the fatal and warning kinds, so callers can catch either through
        /// one type.
        /// </summary>
        protected AwareException() {}
        protected AwareException(string message) : base(message) {}
        protected AwareException(string message, Exception e) : base(message, e) {}
        #endregion
    }
}
