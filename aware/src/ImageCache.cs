using System;
using System.Collections;
using System.Drawing;

/// <summary>
/// Static list of button images.
/// </summary>
public class ImageCache {
    /// <summary>
    /// Mapping from integers to images.
    /// </summary>
    private SortedList images;

    /// <summary>
    /// Biggest width of the images.
    /// </summary>
    private int maxWidth;

    /// <summary>
    /// Biggest height of the images.
    /// </summary>
    private int maxHeight;

    /// <summary>
    /// Total width of all of the images.
    /// </summary>
    private int totalWidth;

    /// <summary>
    /// Total height of all of the images, including a 2 pixel spacing in
    /// between each.
    /// </summary>
    private int totalHeight;
    /// <summary>
    /// Enumeration of our known types.
    /// </summary>
    private static int[] knownIds = new int[]
    {
        2, 3
    };

    /// <summary>
    /// IComparer to sort the images into the correct order.
    /// </summary>
    public class KeyOrderComparer : IComparer {
        /// <summary>
        /// Compares two of the images, to sort the list.
        /// </summary>
        /// <param name="x">The first image.</param>
        /// <param name="y">The second image.</param>
        /// <returns>1 if x is greater than y,
        /// -1 if x is less than y, and 0 if they are the same.</returns>
        public int Compare(object x, object y)
        {
            int xi = -1, yi = -1;
            for (int i = 0; i < knownIds.Length; ++i)
            {
                if (knownIds[i] == (int)x)
                {
                    xi = i;
                }
                if (knownIds[i] == (int)y)
                {
                    yi = i;
                }
            }

            return xi.CompareTo(yi);
        }
    }

    /// <summary>
    /// The static reference to this class.
    /// </summary>
    private static ImageCache instance = null;

    /// <summary>
    /// Constructs our list of image structures.
    /// </summary>
    private ImageCache()
    {
        //
        // Construct the images.
        //
        images = new SortedList(new KeyOrderComparer());
        images[2] = new Bitmap(16, 16);
        images[3] = new Bitmap(16, 16);

        //
        // Determine sizes.
        //
        maxWidth = 0; maxHeight = 0; totalWidth = 0; totalHeight = 0;
        foreach (Image img in images.Values)
        {
            maxWidth = Math.Max(maxWidth, img.Width);
            maxHeight = Math.Max(maxHeight, img.Height);
            totalWidth += img.Width;
            totalHeight += img.Height + 2;
        }
    }

    /// <summary>
    /// Gets the instance of this image list.
    /// </summary>
    /// <returns>The instance of this image list.</returns>
    public static ImageCache GetInstance()
    {
        if (instance == null)
        {
            instance = new ImageCache();
        }
        return instance;
    }

    /// <summary>
    /// Gets the identification integer of an image.
    /// </summary>
    /// <param name="image">The image to acquire the identifier of.</param>
    /// <returns>The image identifier, or 0 if the identifier
    /// was not found.</returns>
    public int FindKey(Image image)
    {
        int ret = 0;
        foreach (DictionaryEntry de in images)
        {
            if (de.Value == image)
            {
                ret = (int)de.Key;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Gets an image from its identification integer.
    /// </summary>
    /// <param name="id">The identifier of the image.</param>
    /// <returns>The image with passed id, or null if there is none.</returns>
    public Image GetImage(int id)
    {
        //
        // Make sure that the image map contains such an entry.
        //
        if (!images.Contains(id))
        {
            return null;
        }
        return (Image)images[id];
    }

    /// <summary>
    /// Gets the number of members in this list.
    /// </summary>
    public int Count
    {
        get { return(images.Count); }
    }

    /// <summary>
    /// Gets the list of integer IDs corresponding to the images.
    /// </summary>
    public IList Ids
    {
        get { return(new ArrayList(images.Keys)); }
    }

    /// <summary>
    /// Gets the list of images contained in this image list.
    /// </summary>
    public IList Images
    {
        get { return(new ArrayList(images.Values)); }
    }

    /// <summary>
    /// Gets the maximum height of any of the images.
    /// </summary>
    public int MaxHeight
    {
        get { return(maxHeight); }
    }

    /// <summary>
    /// Gets the maximum width of any of the images.
    /// </summary>
    public int MaxWidth
    {
        get { return(maxWidth); }
    }

    /// <summary>
    /// Gets the sum of the heights of all of the images.
    /// </summary>
    public int TotalHeight
    {
        get { return(totalHeight); }
    }

    /// <summary>
    /// Gets the width of all of the images.
    /// </summary>
    public int TotalWidth
    {
        get { return(totalWidth); }
    }
}
