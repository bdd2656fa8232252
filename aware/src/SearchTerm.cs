/*
 * Represents an immutable sequence of word ids paired with its interned text, translated in both
 * directions by the WordIndex singleton. Equality compares the word-id arrays element by element,
 * ordering defers to WordIndex.CompareIds, and the hash is cached from the text at construction.
 * Serialization stores only the text and rebuilds the ids on load. The static SplitAndNormalize
 * and SplitStrict break raw strings into word arrays for search and for name checks, and EmptyTerm
 * supplies a shared instance with no words.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

/// <summary>
/// A piece of text; words are immutable.
/// </summary>
[Serializable]
public class SearchTerm : IComparable, ISerializable
{
	/// <summary>
	/// The public array constructor rejects an empty array, so this shared instance stands for a
	/// term with no words.
	/// </summary>
	public static SearchTerm Empty = new EmptyTerm();

	public SearchTerm(int[] words)
	{
        ValidationException.RequireNonNull(new object[] { words });

		if (words.Length == 0)
		{
            throw new ValidationException(
                String.Format(
                    "Argument: words array length = {0}; " +
				                    "but it should be > 0.", words.Length));
		}
		// The clone keeps later changes to the caller's array from reaching this term.
		m_words = (int[])words.Clone();
		// The text is rebuilt from the ids through WordIndex and interned; the hash is taken from
		// that text.
		m_string = String.Intern(WordIndex.GetInstance().ToWords(WordIds()));
		m_hashCode = m_string.GetHashCode();
	}

	public SearchTerm(SearchTerm source)
	{
        ValidationException.RequireNonNull(new object[] { source });

		m_words = (int[])(source.WordIds().Clone());
		m_string = String.Intern(source.m_string);
		m_hashCode = source.m_hashCode;
	}

    protected SearchTerm(SerializationInfo info, StreamingContext context)
	{
		string text = info.GetString(StringDecoder.Decode("\n2(;)?\u0005.?\"."));
		// Null or empty text gives the same no-word state as the protected constructor.
		if (text == null || text.Length == 0)
		{
			m_words = new int[0];
			m_string = String.Empty;
			m_hashCode = String.Empty.GetHashCode();
			return;
		}
		m_words = WordIndex.GetInstance().ToIds(text);
		m_string = String.Intern(text);
		m_hashCode = m_string.GetHashCode();
	}

	protected SearchTerm()
	{
		m_words = new int[0];
		m_string = String.Empty;
		m_hashCode = String.Empty.GetHashCode();
	}

    #region IComparable Members

	public virtual int CompareTo(object two)
	{
		SearchTerm wordTwo = two as SearchTerm;
		if (wordTwo == null)
		{
            throw new ValidationException(
                String.Format(
                    "Argument: two used to be of type SearchTerm but is of type {0}.",
                    two == null ? "null" : two.GetType().ToString()));
		}
		// The cast repeats the as-check above, which has already excluded null and non-SearchTerm
		// values.
		return WordIndex.GetInstance().CompareIds(WordIds(), ((SearchTerm)two).WordIds());
	}

    #endregion

    #region ISerializable Members

	public virtual void GetObjectData(SerializationInfo info,
		StreamingContext context)
	{
		// Only the text is saved; the serialization constructor rebuilds the ids from it.
		info.AddValue(StringDecoder.Decode("\n2(;)?\u0005.?\"."), m_string);
	}

    #endregion

	/// <summary>
	/// The name of this resource
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return Text();
	}

	/// <summary>
	/// Based on each character in string
	/// </summary>
	public override int GetHashCode()
	{
		return m_hashCode;
	}

	/// <summary>
	/// Equal if same word array
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

        SearchTerm word = obj as SearchTerm;
		if (word == null)
		{
			return false;
		}
		// Requires the exact runtime type, so an EmptyTerm never equals a plain SearchTerm.
		if (GetType() != obj.GetType())
		{
			return false;
		}
		if (WordIds().Length != word.WordIds().Length)
		{
			return false;
		}
		for (int i = 0; i < WordIds().Length; i++)
		{
			if (WordIds()[i] != word.WordIds()[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>Breaks a string in words.
	/// Returns an array of the word strings. Splits at spaces and punctuation.</summary>
	/// <remarks>Lowercases all words.</remarks>
	/// <returns></returns>
	/// <param name="str"></param>
	public static string[] SplitAndNormalize(string str, bool isSearcherString)
	{
        ValidationException.RequireNonNull(new object[] { str });

		if (str.Length < 1)
		{
			return new string[0];
		}
		// The string is lowercased and trimmed, then passed through the regex replacements in a
		// fixed order, each working on the previous result.
		str = str.ToLower();
		str = str.Trim();
		// Only search strings get the decoded word mark; otherwise it is empty.
		string wordmark = isSearcherString ? StringDecoder.Decode("%") : "";
		// Inserts the decoded replacement at every boundary between a digit and a non-digit, for
		// example between c and 1 in abc123.
		str = sBreakLetterAndNumbersRegex.Replace(str, StringDecoder.Decode("z"));
		str = sDashUnderSlashPound.Replace(str, StringDecoder.Decode("~!8?<5(?'\u001B~!;<.?('"));
		str = sRegexUnderscore.Replace(str, StringDecoder.Decode("z"));
		str = sLettersNumbersWordmark.Replace(str, StringDecoder.Decode("z") + wordmark + StringDecoder.Decode("z"));
		str = sDashUnderSlashPoundAtBrackets.Replace(str, StringDecoder.Decode("~!8?<5(?'}~!;<.?('"));
		str = sPartsLettersRepeatedRemover.Replace(str, "");
		str = sPartsLettersLoneRemover.Replace(str, "");
		// The beginning and end removers run only for search strings, using the word mark.
		if (isSearcherString)
		{
			str = sPartsLettersBeginningRemover.Replace(str, wordmark + StringDecoder.Decode("z"));
			str = sPartsLettersEndRemover.Replace(str, StringDecoder.Decode("z") + wordmark);
		}
		str = sSpacesRemover.Replace(str, StringDecoder.Decode("z"));
		// Split(null) splits at whitespace; MakeValidIfNullSet then drops the empty entries that
		// adjacent separators leave.
		return MakeValidIfNullSet(str.Split(null));
	}

	/// <summary>Parse a string by words to determine whether a name is valid.
	/// Returns array of word strings, can be empty.  Splits at whitespace.
	/// Raises exceptions if fails test.
	/// Tests: non-empty, not only whitespace, contains no control characters.</summary>
	/// <remarks>No filtering done like for SplitAndNormalize(), since that's just for search.</remarks>
	/// <returns>Can return empty array, but not null.</returns>
	/// <param name="str">Must not be null.</param>
	/// <exception cref="ValidationException"><paramref name="str"/> is null or empty.</exception>
	/// <exception cref="CategorizedException">String is only whitespace or holds a control character.</exception>
	public static string[] SplitStrict(string str)
	{
        ValidationException.RequireNonNull(new object[] { str });

		if (str.Length < 1)
		{
			// The empty check comes before trimming; a string that is only whitespace passes here
			// and is caught after collapsing.
			throw new ValidationException("Empty");
		}
		str = str.ToLower();
		str = str.Trim();
		str = sSpacesRemover.Replace(str, StringDecoder.Decode("z"));
		if (str.Equals(String.Empty))
		{
			throw new CategorizedException("Only whitespace");
		}
		char[] cArray = str.ToCharArray();
		// Control characters are checked after lowercasing, trimming and collapsing.
		foreach (char ch in cArray)
		{
			if (Char.IsControl(ch))
			{
				throw new CategorizedException("Control char");
			}
		}
		return MakeValidIfNullSet(str.Split(null));
	}

    /// <summary>
    /// Filters out null and empty entries. ["a", "", "b"] counts 2 valid of 3, so a new array ["a",
    /// "b"] is built.
    /// </summary>
    private static string[] MakeValidIfNullSet(
        string[] returnValues)
	{
		int validCount = 0;
		foreach (string tok in returnValues)
		{
			if (tok != null && (tok.Length > 0))
			{
				validCount++;
			}
		}
		// When nothing needs dropping, the same array is returned without copying.
		if (validCount == returnValues.Length)
		{
			return returnValues;
		}
		else
		{
			string[] validValues = new string[validCount];
			validCount = 0;
			foreach (string tok in returnValues)
			{
				if (tok != null && (tok.Length > 0))
				{
					validValues[validCount] = tok;
					validCount++;
				}
			}
			return validValues;
		}
	}

    #region Properties
    
    public int[] WordIds()
	{
		return m_words;
	}

    public string Text()
	{
		return m_string;
    }

    #endregion

    #region Private Members

    private int[] m_words;
	private string m_string;
	private int m_hashCode;

	/// <summary>
	/// Zero-width match at each digit/non-digit boundary, so the replacement is inserted and no
	/// characters are removed.
	/// </summary>
	private static Regex sBreakLetterAndNumbersRegex = 
        new Regex(@"(?<=\D)(?=\d)|(?<=\d)(?=\D)", RegexOptions.Compiled);
	private static Regex sDashUnderSlashPound = 
        new Regex(StringDecoder.Decode("ref8?<5(?d\u0006-s}ref;<.?(d\u0006-s"), RegexOptions.Compiled);
	private static Regex sRegexUnderscore = 
        new Regex(@"_", RegexOptions.Compiled);
	private static Regex sLettersNumbersWordmark = 
        new Regex(@"\s[~_/#%@-]+[\d&&[\w^_]]+[~_/#%@-]+\s", RegexOptions.Compiled);
	private static Regex sDashUnderSlashPoundAtBrackets = 
        new Regex(StringDecoder.Decode("ref8?<5(?d\u0006-s\u001Bref;<.?(d\u0006-s"), RegexOptions.Compiled);
	private static Regex sPartsLettersRepeatedRemover = 
        new Regex(StringDecoder.Decode("\u0004z~z"), RegexOptions.Compiled);
	private static Regex sPartsLettersLoneRemover = 
        new Regex(StringDecoder.Decode("z~"), RegexOptions.Compiled);
	private static Regex sPartsLettersBeginningRemover = 
        new Regex(StringDecoder.Decode("\u0004"), RegexOptions.Compiled);
	private static Regex sPartsLettersEndRemover = 
        new Regex(StringDecoder.Decode("~"), RegexOptions.Compiled);
	private static Regex sSpacesRemover = 
        new Regex(StringDecoder.Decode("\u0006)q"), RegexOptions.Compiled);

	[Serializable]
	private sealed class EmptyTerm : SearchTerm, IComparable, ISerializable
	{
		/// <summary>
		/// Relies on the protected base constructor for the empty words array, empty text and its
		/// hash.
		/// </summary>
		public EmptyTerm()
		{
		}

		private EmptyTerm(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// All EmptyTerm instances are equal by type alone, and each hashes the same empty text.
		/// </summary>
		public override int GetHashCode()
		{
			return Text().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is EmptyTerm;
		}
	}

    #endregion
}
