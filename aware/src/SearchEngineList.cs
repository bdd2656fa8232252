using System;

public class SearchEngineList : MarshalByRefObject
{
	private System.Collections.ArrayList m_engines =
		new System.Collections.ArrayList();

	public SearchEngineList(com.renbeNor.aware.ifSearchEng.ISearchEngine[] engines)
	{
		ValidationException.RequireNonNull(engines);

		for(int i=0;i<engines.Length;i++)
		{
			if(null == engines[i])
			{
				throw new ValidationException(
					ExceptionStrings.ObjsNotEmpty);
			}
			m_engines.Add(engines[i]);
		}
	}

	public override object InitializeLifetimeService()
	{
		return null;
	}

	public SearchEngineEnumerator CreateEnumerator()
	{
		return new SearchEngineEnumerator(this);
	}

	public bool HasEngine(string engineName)
	{
		bool bFound = false;
		if(null !=  m_engines)
		{
			foreach(com.renbeNor.aware.ifSearchEng.ISearchEngine eng in m_engines)
			{
				if(eng.Name == engineName)
				{
					bFound = true;
					break;
				}
			}
		}
		return bFound;
	}

	/// <summary>
	/// The count of engines in the list.
	/// </summary>
	public int EngineCount()
	{
		return m_engines.Count;
	}

	/// <summary>
	/// Gets the engine at the given position in the list
	/// </summary>
	public com.renbeNor.aware.ifSearchEng.ISearchEngine GetEngineAt(int index)
	{
		if(index < 0 || index >= this.EngineCount())
		{
			throw new ValidationException(StringDecoder.Decode("") + index);
		}
		return (com.renbeNor.aware.ifSearchEng.ISearchEngine) m_engines[index];
	}

	/// <summary>
	/// A nested enum class to iterate through a SearchEngineList
	/// </summary>
	public class SearchEngineEnumerator : MarshalByRefObject
	{
		private SearchEngineList m_list;
		private int index;

		/// <summary>
		/// Initializes a new SearchEngineEnumerator
		/// </summary>
		/// <param name="list">The SearchEngineList to enum over</param>
		public SearchEngineEnumerator(SearchEngineList list)
		{
			m_list = list;
			this.index = -1;
		}

		/// <summary>
		/// Gets the current engine.
		/// </summary>
		public com.renbeNor.aware.ifSearchEng.ISearchEngine Current()
		{
			if(-1 == index)
			{
				throw new ValidationException(
					ExceptionStrings.ListEnumeratorNotStarted);
			}
			if(m_list.m_engines.Count <= index)
			{
				throw new ValidationException(
					ExceptionStrings.ListEnumeratorPastEnd);
			}
			return (com.renbeNor.aware.ifSearchEng.ISearchEngine)
				m_list.m_engines[index];
		}

		/// <summary>
		/// Gets the code base of the assembly that holds the current engine.
		/// </summary>
		public string CurrentCodeBase()
		{
			com.renbeNor.aware.ifSearchEng.ISearchEngine engine =
				Current();
			return engine.GetType().Assembly.CodeBase;
		}

		/// <summary>
		/// Advances the enumerator to the next engine.
		/// </summary>
		/// <returns><b>true</b> if the enumerator was successfully advanced
		/// to the next element; <b>false</b> if the enumerator has passed
		/// the end of the collection.</returns>
		public bool MoveNext()
		{
			bool bMore = (index+1 < m_list.m_engines.Count);
			if(bMore)
			{
				index++;
			}
			else
			{
				index = m_list.m_engines.Count;
			}
			return bMore;
		}

		/// <summary>
		/// Initializes or reinitializes the enumerator.
		/// </summary>
		public void Reset()
		{
			index = -1;
		}
	}
}
