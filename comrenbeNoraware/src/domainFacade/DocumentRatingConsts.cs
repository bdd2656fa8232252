namespace com.renbeNor.aware.domainFacade {
    /// <summary>
    ///  Constants used by the document rating modules.
    /// </summary>
    public class DocumentRatingConsts {
        //  rating type enumeration we store in the results hash
        public const int    RATING_TYPES_NUM    = 5;
        /// <summary>
        /// Zero marks an invalid rating; RATING_TYPES_NUM equals the count of these values, 0
        /// through 4, so it can size per-type arrays.
        /// </summary>
        public const int    INVALID_RATING      = 0;
        public const int    UNRATED_RATING      = 1;
        public const int    POSITIVE_RATING     = 2;
        public const int    NEGATIVE_RATING     = 3;
        public const int    IGNORED_RATING      = 4;
    }
}
