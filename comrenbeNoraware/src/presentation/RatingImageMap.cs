using System;
using System.Collections;
using System.Drawing;
using com.renbeNor.aware.domainFacade;

namespace com.renbeNor.aware.presentation
{
	/// <summary>
	/// This class provides the mapping ratings to image.  Note: this class is a
	/// singleton, not meant for either subclassing or public reinitialization.  Treat it as
	/// final.
	/// </summary>
	public class RatingImageMap
	{
		/// <summary>
		/// This is the number of pixels to add around each image to create a margin.
		/// </summary>
		public const int MARGIN = 2;

		/// <summary>
		/// These are the possible images.
		/// </summary>
		private const string POSITIVE_IMAGE
			= "com.renbeNor.aware.src.images.Positive.gif";
		/// <summary>
		/// These names must match the embedded resource names exactly.
		/// </summary>
		private const string NEGATIVE_IMAGE
			= "com.renbeNor.aware.src.images.Negative.gif";

		/// <summary>
		/// This is the list of images in positive to negative.
		/// </summary>
		private static int[] ORDERED_RATINGS =
			new int[] { DocumentRatingConsts.POSITIVE_RATING, DocumentRatingConsts.NEGATIVE_RATING };

		/// <summary>
		/// This is a comparator object to determine the positive to negative
		/// sort order.
		/// </summary>
		public class RatingComparer : IComparer
		{
			/// <summary>
			/// The comparison method.
			/// </summary>
			/// <param name="x">The left object to compare.</param>
			/// <param name="y">The right object to compare..</param>
			/// <returns>-1 if x is closer to positive, 0 if equal, 1 if farther.</returns>
			public int Compare(object x, object y)
			{
				// Finds the ratings manually because they are scrambled.
				int xOffset = -1;
				int yOffset = -1;
				for (int index = 0; index < ORDERED_RATINGS.Length; ++index)
				{
					if (ORDERED_RATINGS[index] == (int) x)
					{
						xOffset = index;
					}
					if (ORDERED_RATINGS[index] == (int) y)
					{
						yOffset = index;
					}
				}
				// A rating missing from ORDERED_RATINGS keeps -1 and sorts first, and two missing
				// ones compare equal, so SortedList treats them as one key; Compare(2, 3) gives
				// 0.CompareTo(1) = -1, putting positive first.
				return xOffset.CompareTo(yOffset);
			}
		}

		/// <summary>
		/// The sorted image map.
		/// </summary>
		private SortedList _docRatingImageMap;

		/// <summary>
		/// This is the maximum image width in pixels
		/// </summary>
		private int _maxWidth;

		/// <summary>
		/// This is the maximum image height in pixels.
		/// </summary>
		private int _maxHeight;

		/// <summary>
		/// The total height, including margins, of all images.
		/// </summary>
		private int _aggregateHeight;

		/// <summary>
		/// The total width of all images.
		/// </summary>
		private int _aggregateWidth;

		/// <summary>
		/// This is the singleton map.
		/// </summary>
		private static RatingImageMap _map = null;

		/// <summary>
		/// This is a private base constructor for the rating image mppa. 
		/// </summary>
		private RatingImageMap()
		{
			// The comparer fixes the order of Keys and Values, and the toolbar's button order
			// follows it.
			_docRatingImageMap = new SortedList(new RatingComparer());

			_docRatingImageMap[DocumentRatingConsts.POSITIVE_RATING] = Image.FromStream(
				GetType().Module.Assembly.GetManifestResourceStream(POSITIVE_IMAGE));

			_docRatingImageMap[DocumentRatingConsts.NEGATIVE_RATING] = Image.FromStream(
				GetType().Module.Assembly.GetManifestResourceStream(NEGATIVE_IMAGE));

			// Determine Max Images
			_maxWidth = 0;
			_maxHeight = 0;
			_aggregateWidth = 0;
			_aggregateHeight = 0;
			foreach (Image image in _docRatingImageMap.Values)
			{
				_maxWidth = Math.Max(_maxWidth, image.Width);
				_maxHeight = Math.Max(_maxHeight, image.Height);

				_aggregateWidth += image.Width;
				// Only the height includes the margin; two 16-pixel-high images give 2 * (16 + 2)
				// = 36.
				_aggregateHeight += image.Height + MARGIN;
			}
		}

		/// <summary>
		/// This returns the singleton map.
		/// </summary>
		/// <returns>The ratings to image mapping.</returns>
		public static RatingImageMap GetInstance()
		{
			// The map is built on first use and shared afterwards, so its Image instances are the
			// same objects everywhere.
			if (_map == null)
			{
				_map = new RatingImageMap();
			}

			return _map;
		}

		/// <summary>
		/// This maps the given image to a rating, by checking whether the image is
		/// the same instance as a mapped image.
		/// </summary>
		/// <param name="img">The image to map.</param>
		/// <returns>The rating of the given image, or zero if not found.</returns>
		public int ImageToRating(Image img)
		{
			foreach (DictionaryEntry entry in _docRatingImageMap)
			{
				// This is a reference comparison, so only the map's own instances match; a copy of
				// the same picture returns 0.
				if (entry.Value == img)
				{
					return (int) entry.Key;
				}
			}
			return DocumentRatingConsts.INVALID_RATING;
		}

		/// <summary>
		/// This maps the given rating to the corresponding image.
		/// </summary>
		/// <param name="rating">The rating to get the corresponding image for.</param>
		/// <returns>The image, or null if no such mapping occurs.</returns>
		public Image RatingToImage(int rating)
		{
			if (!_docRatingImageMap.Contains(rating))
			{
				return null;
			}

			return (Image) _docRatingImageMap[rating];
		}

		/// <summary>
		/// Returns the number of ratings supported.
		/// </summary>
		public int Count
		{
			get
			{
				return _docRatingImageMap.Count;
			}
		}

		/// <summary>
		/// Returns a list of the ratings supported.
		/// </summary>
		public IList Ratings
		{
			get
			{
				// Ratings and Images return new lists each time, so changing them never alters the
				// map, although the Image objects themselves are shared.
				return new ArrayList(_docRatingImageMap.Keys);
			}
		}

		/// <summary>
		/// Returns a list of the images.
		/// </summary>
		public IList Images
		{
			get
			{
				return new ArrayList(_docRatingImageMap.Values);
			}
		}

		/// <summary>
		/// Accessor for the max height parameter.
		/// </summary>
		public int MaxHeight
		{
			get
			{
				return _maxHeight;
			}
		}

		/// <summary>
		/// Accessor for the max width field.
		/// </summary>
		public int MaxWidth
		{
			get
			{
				return _maxWidth;
			}
		}

		/// <summary>
		/// Accessor for the aggregate height field.
		/// </summary>
		public int AggregateHeight
		{
			get
			{
				return _aggregateHeight;
			}
		}

		/// <summary>
		/// Accessor for the aggregate width field.
		/// </summary>
		public int AggregateWidth
		{
			get
			{
				return _aggregateWidth;
			}
		}
	}
}
