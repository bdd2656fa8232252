using System;
using System.Collections;
using System.IO;
using System.Text;

namespace com.renbeNor.aware.domainFacade
{
	/// <summary>
	/// FacadeDocument is a light-weight object that data bound components can use to
	/// show Document information.
	/// <p> Instances are guaranteed to be value objects; that is - changes to the instance
	/// variables will not reinfect the underlying Document object</p>
	/// </summary>
	public partial class FacadeDocument
	{
		private static IDictionary ratingTable;
		private static bool ratingTableInitialized = false;

		private string title;
		private string source;
		private string filePath;
		private string summary;
		private string keyTerms;
		private string matchTerms;
		private string queryString;
		private double score;

		private int rank = 0;
		private Uri uri = null;
		private int documentRating = 0;
		private DateTime dateTime = DateTime.Now;
		private bool isSearchResult = false;
		private ulong uid = 0;
		private ulong size = 0;
		private bool hasFileSize = false;
		private bool convertible = true;
		private bool ignoreSite=false;

		/// <summary>
		/// The FacadeDocument binds display components to the read-only properties of the Document object. 
		/// Translates null values to default values as required. 
		/// </summary>
		/// <param name="docRef">
		/// ReadOnly FacadeDocument maps the Document's interface properties to an easy to consume set of Read-Only properties
		/// </param>
		public FacadeDocument( Document2 docRef )
		{			
			ValidationException.RequireNonNull( new object[] { docRef } );
			ValidationException.RequireNonNull( new object[] { docRef.GetFileLocation() } );
			ignoreSite = docRef.IsMarked();
			uri = docRef.GetFileLocation();
			uid = docRef.UID;
			documentRating = ToFacadeDocumentRating(docRef.Rating);			
			dateTime = docRef.GetCreatedTime();
			convertible = docRef.IsConvertible();
			hasFileSize = docRef.HasFileLength();
			if(hasFileSize)
				size = docRef.GetFileLength();
			isSearchResult = docRef.IsSearchResult;			
			title = ( docRef.GetTitle() == null ) ? StringDecoder.Decode("") : docRef.GetTitle();
			source = ( docRef.GetSource() == null ) ? StringDecoder.Decode("") : docRef.GetSource();
			filePath = ( docRef.getRecallFilePath() == null ) ? StringDecoder.Decode("") : docRef.getRecallFilePath();
			summary = ( docRef.GetSummary() == null ) ? StringDecoder.Decode("") : docRef.GetSummary();
			if ( summary.Trim().Equals( string.Empty ) )
				summary = StringDecoder.Decode("");
			keyTerms = ToStringHits( docRef.GetKeyTerms() );
			ResourceDocument resourceRef = docRef as ResourceDocument;
			if ( resourceRef != null )
			{
				matchTerms = ( resourceRef.GetSnippet() == null ) ? StringDecoder.Decode("") : resourceRef.GetSnippet();
				rank = resourceRef.GetRank();
				queryString = resourceRef.GetItemsText();
				score = resourceRef.GetRank();
			}
			else
			{
				matchTerms = StringDecoder.Decode("");
				rank = 0;
				queryString = StringDecoder.Decode("");
			}
		}

		public FacadeDocument()
		{
		}

		/// <summary>
		/// Translates the rating value to an int that is familiar to callers
		/// </summary>
		protected internal static int ToFacadeDocumentRating( Document2.RatingLevel rating )
		{			
			if( ! ratingTableInitialized )		
				initDocumentRatingTable();
			
			object returnValue = ratingTable[ rating ];
			if ( returnValue != null )
			{
				return ( int )returnValue;
			}
			return 0;
		}

		private string ToStringHits( IList keyTerms )
		{			
			if ( keyTerms == null || keyTerms.Count == 0 )
			{
				return StringDecoder.Decode("");
			}		
			StringBuilder keyTermBlk = new StringBuilder();
			string termDelimiter = StringDecoder.Decode("vz");
			IEnumerator it = keyTerms.GetEnumerator();
			while ( it.MoveNext() )
			{
				keyTermBlk.Append( it.Current.ToString() );
				keyTermBlk.Append( termDelimiter );
			}		
			if( keyTermBlk.Length > termDelimiter.Length )
			{
				keyTermBlk.Remove( keyTermBlk.Length - termDelimiter.Length, termDelimiter.Length );
			}
			return keyTermBlk.ToString();
		}

		public ulong UID
		{
			get
			{
				return uid;
			}
		}

		/// <summary>
		/// The title of the document
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
			set 
			{
				title = value;
			}
		}

		/// <summary>
		/// Flag to indicate if the site is to be ignored while showing the site based matches
		/// </summary>
		public Boolean IgnoreSite
		{
			get
			{
				return ignoreSite;
			}
			set
			{
				return;
			}
		}
		/// <summary>
		/// Flag to indicate if the document needs to be ignored(based on its URL) 
		/// throughout its life time
		/// </summary>
		public Boolean IgnoreLink
		{
			get
			{
				return (this.documentRating == DocumentRatingConsts.IGNORED_RATING);
			}

			set
			{
				return;
			}
		}
		/// <summary>
		/// Returns the user's rating value of this document
		/// </summary>
		public int DocumentRating
		{
			get
			{
				return documentRating;
			}
			set 
			{
				documentRating=value;
			}
		}	
		/// <summary>
		/// The routing site of the document
		/// </summary>
		public string Source
		{
			get
			{
				return source;
			}
		}
		/// <summary>
		/// returns the local disk location of the document or the URI
		/// </summary>
		public Uri SourceLocation
		{
			get
			{
				return uri;
			}
		}				
		
		/// <summary>
		/// The physical location of a document's local copy
		/// </summary>
		public string FilePath
		{
			get
			{
				return filePath;
			}
		}

		/// <summary>
		/// The system given rank value to this document			
		/// </summary>
		public int Rank
		{
			get
			{
				return rank;
			}
		}

		/// <summary>
		/// The discovery date-time of this document
		/// </summary>
		public DateTime DateTime
		{
			get
			{
				return dateTime;
			}
		}

		/// <summary>
		/// The discovery date of this document formatted to the locale's standard
		/// </summary>
		public string Date
		{
			get
			{
				return dateTime.ToString( StringDecoder.Decode("") );
			}
		}

		/// <summary>
		/// Determines if this document is a result of the user's search
		/// string. <p> The value is false when the calling knowledge set 
		/// has returned 0 results </p>
		/// </summary>
		public bool IsSearchResult
		{
			get
			{
				return isSearchResult;
			}
		}

		/// <summary>
		/// Gives a preview of a document
		/// </summary>
		public string Abstract
		{
			get
			{
				return summary;
			}
			set 
			{
				summary = value;
			}
		}

		/// <summary>
		/// Terms that are used to classify the document		
		/// </summary>
		public string KeyTerms
		{
			get
			{
				return keyTerms;
			}			
		}

		/// <summary>
		/// QueryString terms for which a result was found in the FacadeDocument		
		/// </summary>
		public string MatchTerms
		{
			get
			{
				if( this.matchTerms != null )
					return matchTerms ;				
				return StringDecoder.Decode("");
			}
		}	

		/// <summary>
		/// Get the query string that returns this document
		/// as a result.
		/// </summary>
		public string QueryString
		{
			get
			{
				if( queryString != null )
				return queryString;
				return StringDecoder.Decode("");
			}
		}

		public DocumentTitleInfo TitleInfo
		{
			get
			{
				return new DocumentTitleInfo( title, uri, uid );
			}
			set
			{
				return;
			}
		}
		public DocumentRatingInfo RatingInfo
		{
			get
			{				
				return new DocumentRatingInfo( documentRating, uid );
			}
		}		
		public DocumentSourceInfo SourceInfo
		{
			get
			{
				return new DocumentSourceInfo( SourceLocation, hasFileSize, size );
			}
		}
		public DocumentIconInfo IconInfo
		{
			get
			{
				string extension = filePath;
				if ( extension == null || extension.Equals( string.Empty ))
				{
					extension = uri.AbsolutePath;
				}
				extension = Path.GetExtension( extension );
				if ( extension == string.Empty && IsSearchResult )
				{
					extension = StringDecoder.Decode("t2.76");				
				}

				return new DocumentIconInfo( extension, convertible );				
			}
		}
		public bool LocalCopyActive
		{
			get
			{
				return ( !string.IsNullOrEmpty( FilePath ) ) || (documentRating==DocumentRatingConsts.NEGATIVE_RATING||documentRating==DocumentRatingConsts.POSITIVE_RATING);
			}
		}
		public double Score
		{
			get
			{
				return score;
			}
		}

		/// <summary>
		/// This nested class is required to re-arrange the column structure for
		/// the relatedLinksView ( forward requirements from a previous implementation )
		/// You can consider it a PoorMansLinq construct
		/// </summary>
		public class DocumentTitleInfo : IComparable
		{			
			string title;
			Uri uri;
			ulong uid;

			public DocumentTitleInfo( string title, Uri uri, ulong uid )
			{
				this.title = title;
				this.uri = uri;
				this.uid = uid;
			}
			public string Title
			{
				get
				{
					return title;
				}
			}
			public Uri SourceUri
			{
				get
				{
					return uri;
				}
			}
			public ulong Uid
			{
				get
				{
					return uid;
				}
			}
			public int CompareTo( object obj )
			{					 
				if( obj == null || ! ( obj is DocumentTitleInfo ) )
					throw new ValidationException( StringDecoder.Decode("") );
				DocumentTitleInfo other = (DocumentTitleInfo) obj;				 
				// string comparison
				return Title.CompareTo( other.Title );
			}
		}		
		public struct DocumentRatingInfo : IComparable
		{
			int rating;
			ulong uid;
			public DocumentRatingInfo( int rating, ulong uid )
			{
				this.rating = rating;
				this.uid = uid;
			}
			public int CompareTo( object obj )
			{					 
				if( obj == null || ! ( obj is DocumentRatingInfo ) )
					throw new ValidationException( StringDecoder.Decode("") );
				DocumentRatingInfo other = (DocumentRatingInfo) obj;				 	
				if( Rating < other.Rating )
					return -1;
				if( Rating > other.Rating )
					return +1;
				return 0;
			}
			public int Rating
			{
				get
				{
					return rating;
				}
			}
			public ulong Uid
			{
				get
				{
					return uid;
				}
			}

	    }		
		public struct DocumentSourceInfo
		{
			Uri uri;
			ulong size;
			bool hasFileSize;

			public DocumentSourceInfo( Uri uri, bool hasFileSize, ulong size )
			{
				this.uri = uri;
				this.hasFileSize = hasFileSize;
				this.size = size;
			}
			public Uri Uri
			{
				get
				{
					return uri;
				}
			}			
			public bool HasFileSize
			{
				get
				{
					return hasFileSize;
				}
			}
			public ulong Size
			{
				get
				{
					if ( HasFileSize )
						return size;			
					throw new ValidationException( StringDecoder.Decode("") );
				}
			}
		}		
		public struct  DocumentIconInfo
		{
		    string extension;
			bool supportedType;
			public DocumentIconInfo( string extension, bool isSupportedType )
			{
				this.extension = extension;
				this.supportedType = isSupportedType;
			}
			public string Extension
			{
				get
				{
					return extension;
				}
			}
			public bool isSupportedType
			{
				get
				{
					return supportedType;
				}
			}
		}
	}
}
