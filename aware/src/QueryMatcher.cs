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


	
	private ArrayList RemoveSmallerOverlappingPhrases(int [] t)
	{
		ArrayList results =
			new ArrayList();
		if(t == null || t.Length == 0 || m_pool.Count == 0)
		{
			return results;
		}
		Queue alteredQ = new Queue();
		//hashtable key is a cursor, the value is a list of cursors
		Hashtable part2 = new Hashtable();
		//loop t and construct the Q
		foreach(int currentIndex in t)
		{
			AddQueue(currentIndex, ref alteredQ);		
			//check q
			QueryMatcher.PathCursor matched = 
				MatchingElement(currentIndex,
						ref alteredQ,
						ref part2,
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
								ref part2);
						matching=false;
					}
				}
				if(matching)
				{
					// we did not find anything behind us.
					AddList(results, 
						part2Resolve(ref part2, matched, true));
				}
			} 
		}
		if(part2.Count > 0)
		{
			foreach(ArrayList remaining in part2.Values)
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
		ref Queue q, ref Hashtable part2, ref ArrayList results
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
					// added to the part2 collection.
					if(retval == null) 
					{
						retval = element;
					} 
					else 
					{
						AddList(results,
							part2Resolve(ref part2, element, false));
						element.Reset();
					}
				}
			} 
			else 
			{
				AddList(results,
					part2Resolve(ref part2, element, false));
				element.Reset();
			}
		}

		return retval;
	}

	private void Compare(QueryMatcher.PathCursor matched,
		QueryMatcher.PathCursor nextElement,
		ref Hashtable part2)
	{
		ArrayList previous = null;
		if(part2.ContainsKey(matched))
		{
			previous = 
				(ArrayList)
				part2[matched];
			part2.Remove(matched);
			foreach(QueryMatcher.PathCursor currentElement in previous)
			{
				currentElement.Reset();
			}
		}

		if(part2.ContainsKey(nextElement))
		{
			ArrayList iList = (ArrayList)part2[nextElement];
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
			part2.Add(nextElement, nList);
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
	/// part2, resets the cursors it held and returns the atoms
	/// that are no longer held anywhere else.
	/// </summary>
	/// <param name="part2"></param>
	/// <param name="element"></param>
	/// <param name="p2HasItem"></param>
	/// <returns></returns>
	private static ArrayList part2Resolve(
		ref Hashtable part2, 
		QueryMatcher.PathCursor element,
		bool p2HasItem)
	{
		ArrayList cruftAtoms = new ArrayList();
		if(p2HasItem)
		{
			cruftAtoms.AddRange(element.AllAtoms());
		}

		if(part2.Contains(element))
		{
			ArrayList elementList =
				(ArrayList)part2[element];
			part2.Remove(element);
			foreach(QueryMatcher.PathCursor subEntry in
				elementList)
			{
				subEntry.Reset();
				if(!p2HasItem)
				{
					bool hasNoMore = true;
					foreach(ArrayList tempValueOfHash in
						part2.Values)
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
