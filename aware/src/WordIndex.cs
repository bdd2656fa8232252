/*
 * Process-wide singleton that maps lowercased words to dense integer ids and back, and keeps one
 * noise flag per id. The private constructor calls load, which first runs Reset to rebuild the
 * tables and register the wildcard token, then turns each non-empty line of the noise file into an
 * atom flagged as noise. GetAtom hands out the next id the first time a word is seen and grows the
 * reverse array and noise bits together when they are full. Every table access holds the static
 * m_lock.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;

/// <summary>This is the word index of Aware - a mapping of Strings to
/// integer values.</summary>
public class WordIndex
{
    private static object m_instanceLock = new object();
    private static WordIndex m_AtomCollection;

    /// <summary>
    /// ToIds(string) splits its input on this compiled pattern; an empty piece from Split makes
    /// GetAtom throw ValidationException.
    /// </summary>
    private static Regex WS = new Regex(StringDecoder.Decode("\u0006)q"), 
	      RegexOptions.Compiled);

	/// <summary>
	/// m_colls maps a lowercased word to its WordId, m_atomsReversed and m_isNoise are indexed by
	/// id, and nextAtom counts the ids handed out so far.
	/// </summary>
	private Hashtable m_colls;
	private string [] m_atomsReversed;
	private BitArray m_isNoise;
	private int nextAtom = 0;
	private int m_percent;

	public int[] ToIds(string s)
	{
		ValidationException.RequireNonNull(new object[] {s});
		if(s.Equals(String.Empty))
		{
			throw new 
				ValidationException(
				"We are being asked to get the atoms of an " +
				"empty string?");
		}
		string [] atoms = WS.Split(s);
		int [] retVal = new int[atoms.Length];
		for(int i = 0; i < atoms.Length; i++)
		{
			retVal[i] = GetAtom(atoms[i]);
		}
		return retVal;
	}

	/// <summary>
	/// An id at or above nextAtom but still within capacity returns null rather than throwing.
	/// </summary>
	public string GetWord(int which)
	{
		string word;
		lock(m_lock)
		{
		  word = m_atomsReversed[which];
		}
		return word;
	}

	/// <summary>
	/// Wildcard ids are skipped, and each other word is followed by a separator; the final
	/// character is then dropped to remove the trailing separator, so all-wildcard or empty input
	/// gives "".
	/// </summary>
	public string ToWords(int[] p)
	{
		if(p == null)
		{
			throw new 
				ValidationException(
				"We are being asked to get the phrase of an " +
				"null position?");
		}
		StringBuilder sb = new StringBuilder();
        lock (m_lock)
        {
            foreach (int word in p)
            {
                if (!IsWildcard(word))
                {
                    sb.Append(m_atomsReversed[word]);
                    sb.Append(StringDecoder.Decode("z"));
                }
            }
        }
		if(sb.Length <= 0)
		{
			return "";
		} 
		else 
		{
			return sb.ToString(0, sb.Length - 1);
		}
	}

	/// <summary>
	/// Compares word text position by position; if one array is a prefix of the other, the shorter
	/// one sorts first, so [the] against [the, cat] gives a negative result.
	/// </summary>
	public int CompareIds(int[] first, int[] second)
	{
		int loopSize = first.Length < second.Length ?
			first.Length : second.Length;
		for(int i = 0; i < loopSize; i++)
		{
			string firstWord = this.GetWord(first[i]);
			string secondWord = this.GetWord(second[i]);

			int comp = firstWord.CompareTo(secondWord);
			if(comp != 0)
			{
				return comp;
			}
		}
		return first.Length.CompareTo(second.Length);
	}

	public bool IsWildcard(int i)
	{
		return i == m_percent;
	}


	/// <summary>
	/// The wildcard always counts as a stop word. Other ids are looked up in m_isNoise, so they
	/// must be below its length.
	/// </summary>
	public bool IsStopWord(int id)
	{
		bool isNoise;
        lock (m_lock)
        {
            isNoise = IsWildcard(id) || m_isNoise[id];
        }
        return isNoise;
	}


	public int[] ToIds(string[] s)
	{
		ValidationException.RequireNonNull(s);
	
		int numStrings = s.Length;
		// An empty array throws instead of returning an empty id array.
		if(numStrings < 1)
		{
			throw new 
				ValidationException(
				"We are being asked to get the phrase of an " +
				"empty string?");
		}
		int[] p = new int[numStrings];
		for(int i = 0; i < numStrings; i++)
		{
			p[i] = this.GetAtom(s[i]);
		}
		return p;
	}

	private int GetAtom(string atom) 
	{
		ValidationException.RequireNonNull(new object[]{atom});
		if(atom.Equals(String.Empty))
		{
			throw new 
				ValidationException(
				"We are being asked to get the atom of an " +
				"empty string?");
		}

		// Lowercasing before the lookup makes "The" and "the" share one id.
		atom = atom.ToLower();
		int retval;
		lock(m_lock)
		{
			WordIndex.WordId h = 
				(WordIndex.WordId)
				m_colls[atom];
			if(h == null)
			{
				// Capacity doubles: with the initial 100000 slots, the 100001st new word grows
				// both arrays to 200000. Setting BitArray.Length keeps the existing bits and adds
				// false ones.
				if(nextAtom == m_atomsReversed.Length)
				{
					Array.Resize(ref m_atomsReversed, nextAtom * 2);
					m_isNoise.Length = nextAtom * 2;
				}
				h = new WordIndex.WordId(nextAtom);
				m_colls[atom] = h;
				m_atomsReversed[nextAtom] = String.Intern(atom);
				nextAtom++;
			}
			retval = h.GetId();
		}

		return retval;
	}

	private void Reset()
	{
	
        m_colls = new Hashtable(100000);
		
		m_atomsReversed = new string[100000];

		m_isNoise = new System.Collections.BitArray(
			100000, false);
		
		nextAtom = 0;
		// Registered right after nextAtom is reset, so the wildcard always gets id 0.
		m_percent = GetAtom(StringDecoder.Decode("%"));
	}

	private void load(string noisePath)
	{
		this.Reset();
		// If the noise file is missing, only the wildcard atom exists and no word is flagged as
		// noise. Duplicate lines reuse the same id.
		if(File.Exists(noisePath))
		{
			StreamReader reader = null;

			try
			{
				reader = new StreamReader(noisePath);

				while(reader.Peek() > -1)
				{
					String line = reader.ReadLine();
					if(line.Length == 0)
					{
						continue;
					}
					int newAtom = this.GetAtom(line);
					this.m_isNoise[newAtom] = true;
				}
			}
			finally
			{
				if(null != reader)
				{
				reader.Close();
				}
			}
		}

	}


	private WordIndex()
	{
		string noisePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, 
			StringDecoder.Decode("\t.5*\u00163).t.\"."));
        load(noisePath);
	}

    /// <summary>
    /// Every call takes m_instanceLock, so only one instance is ever created even when the first
    /// calls race.
    /// </summary>
    public static WordIndex GetInstance()
    {
        lock (m_instanceLock)
        {
            if (m_AtomCollection == null)
            {
                // This should only run
                //  once due to sync locking
                m_AtomCollection = new WordIndex();
                return m_AtomCollection;
            }
            else
            {
                return m_AtomCollection;
            }
        }
    }

	/// <summary>
	/// The lock is static, so all table access is serialized across the process.
	/// </summary>
	private static object m_lock = new object();

	private class WordId
	{
		private int m_atom;
		public WordId(int val)
		{
			m_atom = val;
		}
		public int GetId()
		{
			return m_atom;
		}
	}
}
