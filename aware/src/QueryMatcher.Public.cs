using System;
using System.Collections;

public partial class QueryMatcher
{
	/// <summary>Finds the terms among keys that a text holds.</summary>
	/// <param name="keys">the terms, each a WordPair</param>
	/// <param name="capacity">the room first made for the cursors
	/// that start at one word</param>
	public QueryMatcher(ICollection keys, int capacity)
	{
		ValidationException.RequireNonNull(new object[] { keys });
		m_pool = new Hashtable();
		foreach(WordPair item in keys)
		{
			//the cursors are pooled by the first word of their term
			int first = item.GetPrimaryIds()[0];
			ArrayList referenceList = (ArrayList)m_pool[first];
			if(referenceList == null)
			{
				referenceList = new ArrayList(capacity);
				m_pool[first] = referenceList;
			}
			Add(referenceList, item);
		}
	}

	/// <summary>The terms the phrase holds; of terms that overlap
	/// only the longest are kept.</summary>
	public ArrayList Match(string phrase)
	{
		ValidationException.RequireNonNull(new object[] { phrase });
		string[] words = SearchTerm.SplitAndNormalize(phrase, false);
		if(words.Length == 0)
		{
			return new ArrayList();
		}
		return RemoveSmallerOverlappingPhrases(
			WordIndex.GetInstance().ToIds(words));
	}

	private partial class PathCursor
	{
		/// <summary>A cursor over the words of the term.</summary>
		/// <param name="capacity">the room first made for the terms
		/// with these words</param>
		public PathCursor(WordPair item, int capacity)
		{
			ValidationException.RequireNonNull(new object[] { item });
			m_source = item.GetPrimaryIds();
			m_currentIndex = 0;
			AddAtom(item, capacity);
		}

		/// <summary>Adds a term with the same words to this cursor.</summary>
		public void AddAtom(WordPair item, int capacity)
		{
			if(m_allAtoms == null)
			{
				m_allAtoms = new ArrayList(capacity);
			}
			m_allAtoms.Add(item);
		}
	}
}
