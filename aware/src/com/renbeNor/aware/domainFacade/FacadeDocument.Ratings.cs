using System;
using System.Collections;

namespace com.renbeNor.aware.domainFacade
{
	public partial class FacadeDocument
	{
		/// <summary>
		/// Fills the table that translates a document's rating into the DocumentRatingConsts value callers know.
		/// </summary>
		private static void initDocumentRatingTable()
		{
			Hashtable table = new Hashtable();
			foreach( Document2.RatingLevel level in Enum.GetValues( typeof( Document2.RatingLevel ) ) )
			{
				table[ level ] = ( int )level;
			}
			ratingTable = table;
			ratingTableInitialized = true;
		}

		/// <summary>
		/// Translates a DocumentRatingConsts value into a document's rating.
		/// </summary>
		protected internal static Document2.RatingLevel ToDomainRating( int rating )
		{
			return ( Document2.RatingLevel )rating;
		}
	}
}
