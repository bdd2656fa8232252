using System;
using System.Collections;
using System.Runtime.Serialization;

namespace com.renbeNor.aware.collections {
    /// <summary>
    /// This collection stores keys in a case-insensitive manner: table
    /// keys case not considered.
    /// </summary>
    [Serializable]
    public class CaseInsensitiveHashtable : Hashtable {

        #region Constructors

        /// <summary>
        /// Constructs a new case-insensitive hashtable.
        /// </summary>
        public CaseInsensitiveHashtable() : base(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer()) {}

        /// <summary>
        /// Constructs a new case-insensitive hashtable.
        /// </summary>
        /// <param name="capacity"></param>
        public CaseInsensitiveHashtable(int capacity) : base(capacity, new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer()) {}

        /// <summary>
        /// Constructs a case-insensitive hashtable from serialized data.
        /// </summary>
        protected CaseInsensitiveHashtable(SerializationInfo info, StreamingContext context) : base(info, context) {}
        #endregion
    }
}
