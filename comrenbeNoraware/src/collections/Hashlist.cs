using System;
using System.Collections;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.collections {
  
    /// <summary>
    /// Defines a wrapper for a hashtable where the values don't
    /// matter. It is simpler to use when only keys are required.
    /// </summary>
    public class Hashlist {

        #region Members

        /// <summary>
        /// Every key maps to null; only key presence carries meaning, so values are never read.
        /// </summary>
        protected Hashtable _hash = null;

        #endregion

        #region Constructor

        public Hashlist() {
            // Calls a virtual factory from the constructor, so a subclass override runs before the
            // subclass's own constructor body.
            _hash = CreateTable();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Removes all items from the hashlist.
        /// </summary>
        public void Clear() {
            _hash.Clear();
        }

        /// <summary>
        /// Adds a key to the hashlist.
        /// </summary>
        public void Add(object key) {
            // Null keys are rejected up front because Hashtable itself throws on a null key.
            FatalException.CheckNullArgs(key);
            // Duplicates are a fatal error rather than a silent no-op, so callers must check
            // Contains first when a key may already be present.
            if (_hash.ContainsKey(key)) {
                throw new FatalException(key.ToString() + " already exists in the hash");
            }
            _hash.Add(key, null);
        }

        /// <summary>
        /// Removes a key from the hashlist.
        /// </summary>
        /// <param name="key"></param>
        public void Remove(object key) {
            FatalException.CheckNullArgs(key);
            // Removing a key that is not present does nothing.
            _hash.Remove(key);
        }

        /// <summary>
        /// Indicates if the hashlist contains the key or not.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(object key) {
            FatalException.CheckNullArgs(key);
            return _hash.Contains(key);
        }

        /// <summary>
        /// An overrideable factory methods for creating the
        /// underlying hashtable.
        /// </summary>
        /// <returns></returns>
        protected virtual Hashtable CreateTable() {
            return new Hashtable();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Counts keys only; for the case-insensitive subclass, "A.txt" and "a.txt" count once.
        /// </summary>
        public int Count {
            get {
                return _hash.Count;
            }
        }

        public ICollection Keys {
            get {
                return _hash.Keys;
            }
        }
        #endregion
    }
}
