/*
 * Extracts recurring phrases from a text file. The file is read whole, split into normalized words
 * and turned into word ids, and the positions of non-stop words are sorted twice: once by the
 * words that follow each position and once by the words that precede it. Neighbours in each sorted
 * order that share leading words yield a candidate phrase, and only phrases found in both
 * directions are kept. Multi-word phrases of two to six words come first and distinct single words
 * after, then the list is sorted by score into the phrases array. Each LoadFile call replaces that
 * array.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

/// <summary>Extracts recurring phrases from the text of a file.</summary>
[Serializable]
public class PhraseExtractor : ISerializable
{
	/// <summary>
	/// Sorted with WordSequence.ScoreComparer by Load; it stays null after the parameterless
	/// constructor until LoadFile runs.
	/// </summary>
	private WeightedPhrase[] phrases;

	public PhraseExtractor(string filePath)
	{
		Load(filePath);
	}

	/// <summary>
	/// This constructor supports the Serialization constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected PhraseExtractor
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		phrases = (WeightedPhrase[])
			info.GetValue(StringDecoder.Decode("\u001E59\t3=\u0005*2(;)?)"), typeof(WeightedPhrase[]));
	}

	protected PhraseExtractor()
	{
	}

	public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u001E59\t3=\u0005*2(;)?)"), phrases);
	}

	public void LoadFile(string filePath)
	{
		Load(filePath);
	}

	private string ReadFile(string filePath)
	{
		// The null check sits outside the try, so a null path raises the check's own exception
		// rather than the wrapped one below.
		ValidationException.RequireNonNull(filePath);

		string text = string.Empty;
		try
		{
			using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					text = reader.ReadToEnd();
				}
			}
		}
		catch (Exception ex)
		{
			// Any failure to open or read the file is rethrown as a ValidationException that names
			// the path and keeps the original as its inner exception.
			throw new ValidationException("Unable to read the file " + filePath, ex);
		}
		return text;
	}

	private ArrayList ExtractPhrases(string text)
	{
		ValidationException.RequireNonNull(text);

		string[] words = SearchTerm.SplitAndNormalize(text, true);
		// With no words there is nothing to index, and Load then stores a zero-length array.
		if (words.Length == 0)
		{
			return new ArrayList();
		}

		PhraseIndex index = new PhraseIndex(words);
		SplayTree rightTree = index.RightTree;
		SplayTree leftTree = index.LeftTree;
		// Candidates come from the rightward tree only, so their frequencies include the extra
		// neighbour counts that RightScanner adds; the leftward tree serves just as a membership
		// test.
		IComparable[] candidates = rightTree.ToArray();
		ArrayList result = new ArrayList();
		SplayTree singleWords = new SplayTree();

		for (int k = 0; k < candidates.Length; k++)
		{
			WeightedPhrase phrase = (WeightedPhrase)candidates[k];
			// A phrase must also appear in the leftward tree, as judged by CompareTo through
			// SplayTree.Contains.
			if (!leftTree.Contains(phrase)) continue;

			int length = phrase.WordIds().Length;
			// Single words go into their own tree, which drops repeats, and are appended after all
			// multi-word phrases; that order does not last, since Load sorts the whole list.
			if (length == 1)
			{
				if (!singleWords.Contains(phrase))
				{
					singleWords.Add(phrase);
				}
			}
			else if (length > 1 && length <= 6 && phrase.IsTextual())
			{
				result.Add(phrase);
			}
		}

		// IsTextual runs here rather than at collection time, so each distinct single word is
		// tested once.
		foreach (WeightedPhrase single in singleWords.ToArray())
		{
			if (single.IsTextual())
			{
				result.Add(single);
			}
		}
		return result;
	}

	private void Load(string filePath)
	{
		ArrayList found = ExtractPhrases(ReadFile(filePath));
		found.Sort(new WordSequence.ScoreComparer());
		// The array is sized to the found count, so a text with no phrases gives an empty array
		// rather than null.
		phrases = new WeightedPhrase[found.Count];
		Array.Copy(found.ToArray(), phrases, found.Count);
	}

	public virtual WeightedPhrase[] DocPhrases
	{
		get
		{
			return phrases;
		}
	}

	/// <summary>Collects the phrases that recur to the right and to the left of each content word.</summary>
	private class PhraseIndex
	{
		private SplayTree rightTree;
		private SplayTree leftTree;

		/// <summary>
		/// Both scanners receive the same position list, and each sorts its own copy, so one
		/// scanner's order does not affect the other's.
		/// </summary>
		public PhraseIndex(string[] strings)
		{
			// Each word becomes an id through the shared WordIndex and is paired with the text
			// WordIndex returns for that id; WordEntry compares that text when ids differ.
			WordIndex wordIndex = WordIndex.GetInstance();
			int[] ids = wordIndex.ToIds(strings);
			WordEntry[] words = new WordEntry[ids.Length];
			for (int k = 0; k < words.Length; k++)
			{
				int id = ids[k];
				words[k] = new WordEntry(id, wordIndex.GetWord(id));
			}

			IndexEntry[] indices = FindContentPositions(words);
			RightScanner rightScanner = new RightScanner(words, indices);
			rightTree = rightScanner.CollectPhrases();
			LeftScanner leftScanner = new LeftScanner(words, indices);
			leftTree = leftScanner.CollectPhrases();
		}

		/// <summary>
		/// Collects, in text order, the positions whose word is not a stop word; the buffer is
		/// sized for the worst case and then copied into an array of exactly count entries.
		/// </summary>
		private IndexEntry[] FindContentPositions(WordEntry[] words)
		{
			IndexEntry[] buffer = new IndexEntry[words.Length];
			int count = 0;
			WordIndex wordIndex = WordIndex.GetInstance();
			for (int k = 0; k < words.Length; k++)
			{
				if (!wordIndex.IsStopWord(words[k].Id))
				{
					buffer[count] = new IndexEntry(k);
					count++;
				}
			}

			IndexEntry[] result = new IndexEntry[count];
			for (int k = 0; k < count; k++)
			{
				result[k] = buffer[k];
			}
			return result;
		}

		public SplayTree RightTree
		{
			get
			{
				return rightTree;
			}
		}

		public SplayTree LeftTree
		{
			get
			{
				return leftTree;
			}
		}

		private class IndexEntry
		{
			private int index;

			public IndexEntry(int num)
			{
				index = num;
			}

			public int Index
			{
				get
				{
					return index;
				}
			}
		}

		private class WordEntry : IComparable
		{
			private static WordIndex wordIndex = WordIndex.GetInstance();

			private int id;
			private string text;

			public WordEntry(int id, string text)
			{
				this.id = id;
				this.text = text;
			}

			/// <summary>
			/// Words with the same id compare equal without looking at the text; otherwise the
			/// order is string.CompareTo on the texts, which is culture-sensitive. Anything that is
			/// not a WordEntry, null included, makes this one compare greater.
			/// </summary>
			public int CompareTo(object obj)
			{
				WordEntry other = obj as WordEntry;
				if (other == null)
				{
					return 1;
				}
				if (id == other.id)
				{
					return 0;
				}
				return text.CompareTo(other.text);
			}

			/// <summary>
			/// The scanners use this flag to end a comparison and IsBoundary to trim words off the
			/// ends of a phrase.
			/// </summary>
			public bool IsFunctionWord
			{
				get
				{
					return wordIndex.IsWildcard(id);
				}
			}

			public bool IsBoundary
			{
				get
				{
					return wordIndex.IsStopWord(id);
				}
			}

			public int Id
			{
				get
				{
					return id;
				}
			}
		}

		/// <summary>
		/// Sorts content positions with a comparer that reads in one direction, then derives
		/// phrases from the words each position shares with the one sorted just before it.
		/// Subclasses supply the direction: which word lies at a given offset, which words form the
		/// phrase, and how many extra occurrences to count.
		/// </summary>
		private abstract class SuffixScanner
		{
			protected WordEntry[] words;
			protected IndexEntry[] sortedIndices;
			private SuffixComparer comparer;

			protected abstract ushort LCPFrequency(int index, int overlap);
			protected abstract int[] GetWordArray(int index, int overlap);
			protected abstract bool IsStopWord(int index, int overlap);
			protected abstract bool IsPhraseMarker(int index, int overlap);

			public SuffixScanner(WordEntry[] words, IndexEntry[] indices, SuffixComparer comparer)
			{
				this.words = words;
				sortedIndices = (IndexEntry[])indices.Clone();
				this.comparer = comparer;
				Array.Sort(sortedIndices, comparer);
			}

			/// <summary>
			/// Throughout, overlap is one more than the number of shared words, matching the
			/// magnitude 1 + depth that SuffixComparer.Compare returns; a phrase therefore has
			/// overlap - 1 words and needs overlap &gt; 1.
			/// </summary>
			public SplayTree CollectPhrases()
			{
				SplayTree found = new SplayTree();
				for (int index = 1; index < sortedIndices.Length; index++)
				{
					int overlap = comparer.Compare(sortedIndices[index], sortedIndices[index - 1]);
					// Zero means both runs matched up to a function word that compares equal. The
					// length is then found by walking forward from offset 1 to the first function
					// word, and the final increment restores the one-more-than-words rule. For
					// example, a function word at offset 3 gives overlap 4 and a three-word
					// phrase.
					if (overlap == 0)
					{
						overlap = 1;
						while (!IsPhraseMarker(index, overlap))
						{
							overlap++;
						}
						overlap++;
					}

					// Drops stop words from the far end of the phrase but never below one word,
					// since overlap 2 is left alone. For example, shared words "big red of" with
					// "of" a stop word give overlap 4, which drops to 3 and yields "big red".
					while (overlap > 2 && IsStopWord(index, overlap))
					{
						overlap--;
					}

					if (overlap > 1)
					{
						// Every new phrase starts at frequency 2 for the adjacent pair that
						// revealed it. Only its first discovery adds the scanner's extra count,
						// and later pairs that yield an equal phrase are skipped.
						WeightedPhrase phrase = new WeightedPhrase(GetWordArray(index, overlap), 2);
						if (!found.Contains(phrase))
						{
							phrase.SetFrequency((ushort)(phrase.GetFrequency() + LCPFrequency(index, overlap)));
							found.Add(phrase);
						}
					}
				}
				return found;
			}

			public abstract class SuffixComparer : IComparer
			{
				protected WordEntry[] words;

				protected abstract int ComputeIndex(int source, int offset);

				public SuffixComparer(WordEntry[] words)
				{
					this.words = words;
				}

				/// <summary>
				/// Walks both positions in step until either word is a function word or two words
				/// differ. The sign orders the sort, and the magnitude is one plus the number of
				/// equal words passed, so "red car blue" against "red car green" gives 3 or -3. At
				/// a function word, equal words give 0; otherwise the side holding the function
				/// word sorts after.
				/// </summary>
				public int Compare(object one, object two)
				{
					int depth = 0;
					IndexEntry first = (IndexEntry)one;
					IndexEntry second = (IndexEntry)two;
					WordEntry firstWord = words[first.Index];
					WordEntry secondWord = words[second.Index];

					while (!firstWord.IsFunctionWord && !secondWord.IsFunctionWord)
					{
						int result = firstWord.CompareTo(secondWord);
						if (result > 0)
						{
							return 1 + depth;
						}
						if (result < 0)
						{
							return -1 - depth;
						}
						depth++;
						firstWord = words[ComputeIndex(first.Index, depth)];
						secondWord = words[ComputeIndex(second.Index, depth)];
					}

					if (firstWord.CompareTo(secondWord) == 0)
					{
						return 0;
					}
					if (firstWord.IsFunctionWord)
					{
						return 1 + depth;
					}
					return -1 - depth;
				}
			}
		}

		private class RightScanner : SuffixScanner
		{
			public RightScanner(WordEntry[] words, IndexEntry[] indices)
				: base(words, indices, new RightComparer(words))
			{
			}

			protected override bool IsPhraseMarker(int index, int overlap)
			{
				return words[sortedIndices[index].Index + overlap].IsFunctionWord;
			}

			protected override bool IsStopWord(int index, int overlap)
			{
				// Looks at the last word the phrase would keep, at offset overlap - 2 from the
				// position.
				return words[sortedIndices[index].Index + overlap - 2].IsBoundary;
			}

			/// <summary>
			/// Adds the sorted entries beyond the pair that share the same phrase words: one run
			/// goes toward the start of the sorted order from the earlier entry, the other toward
			/// the end from the later one. If five consecutive sorted entries all begin "red car",
			/// the pair at 0 and 1 finds none before and three after, so the phrase reaches
			/// frequency 2 + 3 = 5.
			/// </summary>
			protected override ushort LCPFrequency(int index, int overlap)
			{
				ushort count = 0;
				count += CountRun(index - 1, overlap - 1, -1);
				count += CountRun(index, overlap - 1, 1);
				return count;
			}

			protected override int[] GetWordArray(int index, int overlap)
			{
				int[] result = new int[overlap - 1];
				for (int k = 0; k < overlap - 1; k++)
				{
					result[k] = words[sortedIndices[index].Index + k].Id;
				}
				return result;
			}

			/// <summary>
			/// Counts consecutive entries, stepping by step from start, whose first length words
			/// all compare equal to those at start; the first mismatch ends the count.
			/// </summary>
			private ushort CountRun(int start, int length, int step)
			{
				ushort count = 0;
				for (int offset = step; start + offset < sortedIndices.Length && start + offset >= 0; offset += step)
				{
					WordEntry current = words[sortedIndices[start].Index];
					WordEntry other = words[sortedIndices[start + offset].Index];
					for (int k = 1; k <= length; k++)
					{
						if (current.CompareTo(other) != 0)
						{
							return count;
						}
						current = words[sortedIndices[start].Index + k];
						other = words[sortedIndices[start + offset].Index + k];
					}
					count++;
				}
				return count;
			}

			private class RightComparer : SuffixScanner.SuffixComparer
			{
				public RightComparer(WordEntry[] words)
					: base(words)
				{
				}

				protected override int ComputeIndex(int source, int offset)
				{
					return source + offset;
				}
			}
		}

		private class LeftScanner : SuffixScanner
		{
			public LeftScanner(WordEntry[] words, IndexEntry[] indices)
				: base(words, indices, new LeftComparer(words))
			{
			}

			protected override bool IsPhraseMarker(int index, int overlap)
			{
				return words[sortedIndices[index].Index - overlap].IsFunctionWord;
			}

			/// <summary>
			/// Checks the leftmost word the phrase would keep, so trimming works inward from the
			/// start of the text.
			/// </summary>
			protected override bool IsStopWord(int index, int overlap)
			{
				return words[sortedIndices[index].Index - overlap + 2].IsBoundary;
			}

			protected override ushort LCPFrequency(int index, int overlap)
			{
				return 0;
			}

			/// <summary>
			/// Reads backwards from the position and fills the array from its end, so the ids come
			/// out in text order with the position's own word last; overlap 3 at position 10 gives
			/// words 9 and 10.
			/// </summary>
			protected override int[] GetWordArray(int index, int overlap)
			{
				int[] result = new int[overlap - 1];
				for (int k = 0; k < overlap - 1; k++)
				{
					result[overlap - 2 - k] = words[sortedIndices[index].Index - k].Id;
				}
				return result;
			}

			public class LeftComparer : SuffixScanner.SuffixComparer
			{
				public LeftComparer(WordEntry[] words)
					: base(words)
				{
				}

				protected override int ComputeIndex(int source, int offset)
				{
					return source - offset;
				}
			}
		}
	}
}
