using System;
using System.Collections;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.collections {

    /// <summary>
    /// A hashlist where the keys are case insensitive.
    /// </summary>
    public class CaseInsensitiveHashlist : Hashlist {

        #region Methods
        /// <summary>
        /// Copies the keys into a plain Hashtable, which uses default ordinal comparison, so only
        /// an exact-case match returns true; this allocates a full copy on every call.
        /// </summary>
        public bool CaseSensitiveContains(object key) {
            FatalException.CheckNullArgs(key);
            return new Hashtable(_hash).Contains(key);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Overrides the table creation factory method to one that
        /// is case insensitive.
        /// </summary>
        /// <returns></returns>
        protected override Hashtable CreateTable() {
            // Keys that differ only by case collide, so adding "Foo" after "foo" throws from Add.
            return new CaseInsensitiveHashtable();
        }
        #endregion
    }
}
