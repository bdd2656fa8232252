using System;
using System.Collections;
using com.renbeNor.aware.collections;

namespace com.renbeNor.aware.exceptions {
    /// <summary>
    /// Storage for a fatal exception, which is one that should
    /// cause the system to completely terminate.
    /// </summary>
    public sealed class FatalException : AwareException {
        
        #region Constructor

        /// <summary>
        /// Constructs a default FatalException.
        /// </summary>
        public FatalException() : base(DEFAULT_MESSAGE) {
            // Every constructor logs as an error, so simply creating the exception, even without
            // throwing it, writes to the log.
            LogException();
        }

        /// <summary>
        /// Constructs a FatalException with a message.
        /// </summary>
        /// <param name="message"></param>
        public FatalException(string message) : base(message) {
            LogException();
        }

        /// <summary>
        /// Constructs a FatalException which wraps the given
        /// exception with a message.
        /// </summary>
        public FatalException(string message, Exception e) : base(message, e) {
            LogException();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Checks that each one ogf the arguments is not null.
        /// If one is null, then a exception is thrown.
        /// </summary>
        /// <param name="arg"></param>
        public static void CheckNullArgs(params object[] list) {
            // Make sure the list is at least one element long.
            if (list == null) {
                throw new FatalException("Invalid null argument found.");
            }
            // Reports the zero-based position of the first null argument.
            for (int i = 0, n = list.Length; i < n; ++i) {
                if (list[i] == null) {
                    throw new FatalException("Invalid (null) function argument found for parameter " + i + ".");
                }
            }
        }

        /// <summary>
        ///  Checks all the elements of a type list and
        ///  makes sure there are no nulls in the list
        ///  and that all the objects in the list match the 
        ///  target type. If not, an exception is thrown.
        /// </summary>
        public static void CheckIListType(IList list, Type targetType) {
            // A null or empty list passes the check without error.
            if (list != null && list.Count > 0) {
                IEnumerator e = list.GetEnumerator();
                while (e.MoveNext()) {
                    // Make sure the element is not null.
                    if (e.Current == null) {
                        throw new FatalException("List contains a null object");
                    }

                    // Check the element to see if it is a subclass or type of itself.
                    Type type = e.Current.GetType();
                    bool valid = type.Equals(targetType);
                    if (!valid) {
                        valid = type.IsSubclassOf(targetType);
                    }
                    if (!valid) {
                        // Looks up the interface by full type name, which matches when the target
                        // is an interface the element implements.
                        valid = type.GetInterface(targetType.ToString()) != null;
                    }
                    if (!valid) {
                        throw new FatalException("List contains an object of an unexpected type");
                    }
                }
            }
        }
        /// <summary>
        /// Construct a message out of the information
        /// about the exception and log it.
        /// </summary>
        private void LogException() {
            string message = this.Message;
            if (InnerException != null) {
                // Appends the inner exception's full ToString output, including its stack trace.
                message += " (" + InnerException + ")";
            }
            Log.GetInstance().LogError(message);
        }

        #endregion

        #region Static fields
        private const string DEFAULT_MESSAGE = "An unspecified fatal condition occurred.";
        #endregion
    }
}
