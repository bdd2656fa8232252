#region Using directives

using System;
using System.Collections;

#endregion

public partial class QueryMatcher
{
	private Hashtable m_pool;


	private void AddToList(ArrayList list,
		QueryMatcher.PathCursor element)
	{
		int newStart = element.GetLength();
		bool inserted = false;
		//order by length.  Insert this cursor in the
		// correct position in the ordered list.
		for(int i = 0; i < list.Count; i++)
		{
			if(((QueryMatcher.PathCursor)list[i]).GetLength()
				>= newStart)
			{
				list.Insert(i, element);
				inserted = true;
				break;
			}
		}
		if(!inserted)
		{
			list.Add(element);
		}
	}

	private void Add(ArrayList referenceList, WordPair item)
	{
		//duplicates are possible as long as
		// the locations are the same.  
		int [] locations = item.GetPrimaryIds();
		foreach(QueryMatcher.PathCursor current in referenceList)
		{
			if(current.Matches(locations))
			{
				current.AddAtom(item, 2);
				return;
			}
		}
		AddToList(referenceList, 
			new QueryMatcher.PathCursor(item, 2));

	}


	
	private ArrayList RemoveSmallerOverlappingPhrases(int [] wordIds)
	{
		ArrayList results =
			new ArrayList();
		if(wordIds == null || wordIds.Length == 0 || m_pool.Count == 0)
		{
			return results;
		}
		Queue alteredQ = new Queue();
		//hashtable key is a cursor, the value is a list of cursors
		Hashtable overlaps = new Hashtable();
		//loop wordIds and construct the Q
		foreach(int currentIndex in wordIds)
		{
			AddQueue(currentIndex, ref alteredQ);		
			//check q
			QueryMatcher.PathCursor matched = 
				MatchingElement(currentIndex,
						ref alteredQ,
						ref overlaps,
						ref results);


			if(matched != null)
			{
				matched.Reset();
				//match the rest
				System.Collections.IEnumerator itr =
					alteredQ.GetEnumerator();
				bool matching = true;
				while(itr.MoveNext())
				{
					QueryMatcher.PathCursor test =
						(QueryMatcher.PathCursor)itr.Current;
					if(test.GetPosition() 
						>= matched.GetPosition())
					{
						Compare(matched,
								test,
								ref overlaps);
						matching=false;
					}
				}
				if(matching)
				{
					// we did not find anything behind us.
					AddList(results, 
						ResolveOverlaps(ref overlaps, matched, true));
				}
			} 
		}
		if(overlaps.Count > 0)
		{
			foreach(ArrayList remaining in overlaps.Values)
			{
				foreach(QueryMatcher.PathCursor element in remaining)
				{
					AddList(results, element.AllAtoms());
				}
			}
		}
		return results;
	}

	private void AddQueue(int index, ref Queue q)
	{
		if(m_pool.ContainsKey(index))
		{
			ArrayList al = (ArrayList)m_pool[index];
			foreach(QueryMatcher.PathCursor currentElement in al)
			{
				if(currentElement.GetLength() > 1)
				{
					//need to spawn
					q.Enqueue(
						new QueryMatcher.PathCursor(
						currentElement));
				} 
				else 
				{
					q.Enqueue(currentElement);
				}
			}
		}
	}

	private QueryMatcher.PathCursor MatchingElement(int matchingIndex, 
		ref Queue q, ref Hashtable overlaps, ref ArrayList results
		)
	{
		QueryMatcher.PathCursor retval = null;
		int count = q.Count;

		for(int i = 0; i < count; i++)
		{
			QueryMatcher.PathCursor element =
				(QueryMatcher.PathCursor)q.Dequeue();
			if(element.CurrentKey() == matchingIndex)
			{
				if(element.Advance())
				{
					q.Enqueue(element);
				} 
				else 
				{
					//first check for matches, all else will be
					// added to the overlaps collection.
					if(retval == null) 
					{
						retval = element;
					} 
					else 
					{
						AddList(results,
							ResolveOverlaps(ref overlaps, element, false));
						element.Reset();
					}
				}
			} 
			else 
			{
				AddList(results,
					ResolveOverlaps(ref overlaps, element, false));
				element.Reset();
			}
		}

		return retval;
	}

	private void Compare(QueryMatcher.PathCursor matched,
		QueryMatcher.PathCursor nextElement,
		ref Hashtable overlaps)
	{
		ArrayList previous = null;
		if(overlaps.ContainsKey(matched))
		{
			previous = 
				(ArrayList)
				overlaps[matched];
			overlaps.Remove(matched);
			foreach(QueryMatcher.PathCursor currentElement in previous)
			{
				currentElement.Reset();
			}
		}

		if(overlaps.ContainsKey(nextElement))
		{
			ArrayList iList = (ArrayList)overlaps[nextElement];
			if(previous != null)
			{
				foreach(QueryMatcher.PathCursor e in previous)
				{
					iList.Remove(e);
				}
			} 
			iList.Add(matched);
		} 
		else 
		{
			ArrayList nList =
				new ArrayList();
			nList.Add(matched);
			overlaps.Add(nextElement, nList);
		}
	}


	#region Private Helper Methods
	private void AddList(ArrayList list1, ArrayList list2)
	{
		if(list2 == null)
		{
			return;
		}
		foreach(WordPair item in list2)
		{
			if(!list1.Contains(item))
			{
				list1.Add(item);
			}
		}
	}

	/// <summary>This method removes the entry of the cursor from
	/// overlaps, resets the cursors it held and returns the atoms
	/// that are no longer held anywhere else.
	/// </summary>
	/// <param name="overlaps"></param>
	/// <param name="element"></param>
	/// <param name="elementMatched"></param>
	/// <returns></returns>
	private static ArrayList ResolveOverlaps(
		ref Hashtable overlaps, 
		QueryMatcher.PathCursor element,
		bool elementMatched)
	{
		ArrayList cruftAtoms = new ArrayList();
		if(elementMatched)
		{
			cruftAtoms.AddRange(element.AllAtoms());
		}

		if(overlaps.Contains(element))
		{
			ArrayList elementList =
				(ArrayList)overlaps[element];
			overlaps.Remove(element);
			foreach(QueryMatcher.PathCursor subEntry in
				elementList)
			{
				subEntry.Reset();
				if(!elementMatched)
				{
					bool hasNoMore = true;
					foreach(ArrayList tempValueOfHash in
						overlaps.Values)
					{
						if(tempValueOfHash.Contains(subEntry))
						{
							hasNoMore = false;
							break;
						}
					}
					if(hasNoMore)
					{
						cruftAtoms.AddRange(subEntry.AllAtoms());
					}
				}
			}
		}
		return cruftAtoms;
	}

	#endregion


	private partial class PathCursor
	{
		ArrayList m_allAtoms;
		int [] m_source = null;
		int m_currentIndex = 0;

		public PathCursor(QueryMatcher.PathCursor original)
		{
			ValidationException.RequireNonNull(new object[] { original });
			m_source = original.m_source;
			m_allAtoms = original.m_allAtoms;
			m_currentIndex = 0;
		}

		/// <summary>Gets the atom associated with this cursor's
		/// current location</summary>
		/// <value>the atom associated with this cursor's
		/// current location</value>
		public int CurrentKey()
		{
			if(m_currentIndex >= m_source.Length)
			{
				throw new ValidationException(
					"The caller is misbehaving, shouldn't even be" +
					"calling this.  Use the HasMore() method.");
			}
			return m_source[m_currentIndex];
		}

		/// <summary>Returns all atoms associated with this cursor
		/// no matter how deep</summary>
		/// <returns></returns>
		public ArrayList AllAtoms()
		{
			return m_allAtoms;
		}


		public bool Advance()
		{
			if(m_currentIndex < m_source.Length)
			{
				m_currentIndex++;
			}
			return m_currentIndex < m_source.Length;
		}

		public void Reset()
		{
			m_currentIndex = 0;
		}

		/// <summary>The current location in the positions array.</summary>
		public int GetPosition()
		{
			return m_currentIndex;
		}

		/// <summary>The size of the positions array.</summary>
		public int GetLength()
		{
			return m_source.Length;
		}

		public bool Matches(int[] locations)
		{
			ValidationException.RequireNonNull(new object[] { locations });
			int count = locations.Length;
			bool matches = count == m_source.Length;
			if(matches)
			{
				for(int i = 0; i < count; i++)
				{
					if(locations[i] != m_source[i])
					{
						matches = false;
						break;
					}
				}
			}
			return matches;
		}
		
	}
}
