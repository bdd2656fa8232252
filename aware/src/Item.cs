/*
 * Represents a named resource: its label alone drives ordering, equality, hashing and ToString,
 * and Score combines two SlidingSumWindow tallies with a level. State changes go through nested
 * UndoableCommand subclasses, each holding a reference to the owner item and changing it in place.
 * Each command records whatever value it needs to reverse its change. The custom ISerializable
 * members write six keyed values and the serialization constructor reads the same six keys back.
 * PickWeighted is a static helper that draws distinct items from a dictionary of weights.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

// Holds a label, a level, an enabled flag and a revision count for a resource.
// !!! Warning: this class is serialized - that is, it is saved to disk,
//     so make sure that any changes you make to it can be read from an older saved file
[Serializable]
public partial class Item : IComparable, ISerializable
{
	/// <summary>
	/// One shared generator serves every PickWeighted call.
	/// </summary>
	private static readonly Random random = new Random();
	private String label;
	private SlidingSumWindow primaryTally;
	private SlidingSumWindow secondaryTally;
	private int level;
	private uint revision = 0;
	private bool enabled = false;

	/// <summary>
	/// Creates a resource with the given name.
	/// Initializes the level to the default value.
	/// </summary>
	/// <param name="text">name of the resource</param>
	public Item(String text)
	{
		// The label must not be null because CompareTo, Equals, GetHashCode and ToString all
		// dereference it.
		ValidationException.RequireNonNull(new object[] { text });
		label = text;
		// Both tallies are built with the argument 5, and the level starts at 1. That is the same
		// level SetLevelCommand assigns for a rating below maxRating - 1.
		primaryTally = new SlidingSumWindow(5);
		secondaryTally = new SlidingSumWindow(5);
		level = 1;
	}

	/// <summary>
	/// Constructor used by .NET serialization
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected Item(SerializationInfo info, StreamingContext context)
	{
		// Each key read here must match one written in GetObjectData, since saved files are read
		// back through these keys. Asking for a key a file does not hold makes the Get call throw.
		revision = info.GetUInt32(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005(?.(3?,;6)"));
		label = info.GetString(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005.?\"."));
		primaryTally = (SlidingSumWindow)info.GetValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005;4925(\r34>5-"), typeof(SlidingSumWindow));
		secondaryTally = (SlidingSumWindow)info.GetValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005*5)3.3,?\u001954.?\".\r34>5-"), typeof(SlidingSumWindow));
		level = info.GetInt32(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005;>>3.354;6\u000C;6/?"));
		enabled = info.GetBoolean(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005)63>?\r34>5-)"));
	}

	/// <summary>
	/// Draws count distinct keys from dic, each draw weighted by the absolute value of its entry.
	/// Drawn items are removed from later draws, so the result never repeats an item.
	/// </summary>
	public static IList PickWeighted(int count, IDictionary dic)
	{
		ArrayList resultIDs = new ArrayList();
		// A zero or negative count gives an empty list.
		if (count <= 0)
		{
			return resultIDs;
		}
		else if (count >= dic.Count)
		{//No probability selection necessary.
			// When count covers the whole dictionary, every key is returned in enumeration order
			// and no random draw is made.
			resultIDs.AddRange(dic.Keys);
			return resultIDs;
		}
		else
		{//Do some probability calculations.
			Item[] values = new Item[dic.Count];
			double[] probabilities = new double[dic.Count];
			double totalRating = 0;
			int i = 0;
			foreach (DictionaryEntry entry in dic)
			{
				values[i] = (Item)entry.Key;
				probabilities[i] = Convert.ToDouble(entry.Value);
				probabilities[i] = Math.Abs(probabilities[i]);
				totalRating += probabilities[i];
				i++;
			}
			// When every weight is zero, each entry gets weight 1, so the draw becomes uniform and
			// the total equals the entry count.
			if (totalRating == 0)
			{
				for (int j = 0; j < probabilities.Length; j++)
				{
					probabilities[j] = 1;
					totalRating += probabilities[j];
				}
			}
			//Now do the actual selection.
			while (resultIDs.Count < count)
			{
				// Roulette draw. With weights A=1 and B=3 the total is 4; a draw of 2.5 minus 1
				// leaves 1.5, which is still >= 0, so it moves to B; minus 3 leaves -1.5, so B is
				// picked.
				double randomValue = random.NextDouble() * totalRating;
				// Only the first currentDicLength slots are still candidates; drawn items have
				// already been swapped out past this bound.
				int currentDicLength = values.Length - resultIDs.Count;
				int selectedNumber = 0;
				randomValue -= probabilities[selectedNumber];
				// The upper bound keeps the index inside the candidate slots even if rounding
				// leaves randomValue at or above zero after the last weight.
				while(randomValue >= 0 && selectedNumber < (currentDicLength- 1))
				{
					selectedNumber++;
					randomValue -= probabilities[selectedNumber];
				}
				resultIDs.Add(values[selectedNumber]);
				// Removes the chosen weight from the total so the next draw spans only the
				// remaining candidates.
				totalRating -= probabilities[selectedNumber];
				//Place the last value in the selected position, so we preserve packing.
				values[selectedNumber] = values[currentDicLength - 1];
				probabilities[selectedNumber] = probabilities[currentDicLength - 1];
			}
			return resultIDs;
		}
	}

	/// <summary>
	/// IComparable
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public int CompareTo(object obj)
	{
		// Any non-Item argument, including null, throws ArgumentException.
		if (!(obj is Item))
			throw new ArgumentException();
		Item other = (Item)obj;
		// Ordering uses String.CompareTo on the labels, which is culture-sensitive.
		return label.CompareTo(other.label);
	}

	/// <summary>
	/// ISerializable
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// These six keys form the saved format and must stay in step with the serialization
		// constructor.
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005(?.(3?,;6)"), revision);
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005.?\"."), label);
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005;4925(\r34>5-"), primaryTally);
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005*5)3.3,?\u001954.?\".\r34>5-"), secondaryTally);
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005;>>3.354;6\u000C;6/?"), level);
		info.AddValue(StringDecoder.Decode("\u000E(;9.354\t.;.?\u0005)63>?\r34>5-)"), enabled);
	}

	/// <summary>
	/// The name of this resource
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return label;
	}

	public override bool Equals(object obj)
	{
		// Requires the exact same runtime type, so a subclass instance with the same label is not
		// equal.
		if (obj == null || GetType() != obj.GetType())
		{
			return false;
		}
		return label.Equals(((Item)obj).label);
	}

	public override int GetHashCode()
	{
		// The hash comes from the label, matching Equals, so equal items hash alike in
		// dictionaries such as the one PickWeighted takes.
		return label.GetHashCode(); 
	}

	public float Score()
	{
		// The secondary tally counts one fifth. Example: primary sum 5, secondary sum 10 and level
		// 3 give 5 + 2 + 3 = 10.
		return (primaryTally.Sum() + secondaryTally.Sum() * 0.2f) + level;
	}

	protected uint Revision()
	{
		return revision;
	}

	protected void SetRevision(uint value)
	{
		revision = value;
	}

	protected void IncrementRevision()
	{
		revision++;
	}

	protected void DecrementRevision()
	{
		// The revision is a uint, so in an unchecked context decrementing 0 wraps to
		// uint.MaxValue.
		revision--;
	}


	/// <summary>
	/// Command: increments the revision count. Supports undo/redo.
	/// </summary>
	public class IncrementCommand : UndoableCommand
	{
		/// <summary>
		/// Item whose revision is changed. Execute and Redo add one and Undo subtracts one, so
		/// execute-then-undo leaves the count as it was.
		/// </summary>
		private Item owner = null;

		public IncrementCommand(Item state, UndoableCommand.LogBlock logInfo)
			: base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { state });
			owner = state;
		}

		protected override void Validate(CommandState cmdState)
		{
		}

		protected override void InternalExecute()
		{
			owner.IncrementRevision();
		}

		protected override void InternalUndo()
		{
			owner.DecrementRevision();
		}

		protected override void InternalRedo()
		{
			owner.IncrementRevision();
		}

		protected override String GetLoggingInfo()
		{
			// The log text uses the item's ToString, which is its label, followed by a decoded
			// suffix.
			return "resource = " + owner + StringDecoder.Decode("}t");
		}
	}

	/// <summary>
	/// Command: Clears the revision count of an item
	/// </summary>
	public class ResetRevisionCommand : UndoableCommand
	{
		/// <summary>
		/// Captured in the constructor, not at execute time. If the revision was 7 at construction
		/// and 8 when executed, Undo restores 7.
		/// </summary>
		private uint savedRevision;
		private Item owner = null;

		public ResetRevisionCommand(Item state, UndoableCommand.LogBlock logInfo)
			: base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { state });
			owner = state;
			savedRevision = owner.Revision();
		}

		//Empty func
		protected override void Validate(CommandState cmdState)
		{
		}

		/// <summary>
		/// Set revision to 0
		/// </summary>
		protected override void InternalExecute()
		{
			// Execute and Redo both zero the revision; only Undo reads savedRevision.
			owner.SetRevision(0);
		}

		protected override void InternalUndo()
		{
			owner.SetRevision(savedRevision);
		}

		protected override void InternalRedo()
		{
			owner.SetRevision(0);
		}

		protected override String GetLoggingInfo()
		{
			return "resource = " + owner.ToString() + StringDecoder.Decode("}t");
		}
	}

        /// <summary>
        /// Enables the item, remembering its prior flag so Undo can restore it.
        /// </summary>
        public class EnableCommand : UndoableCommand
        {
            Item owner = null;
            private bool previousEnabled = false;

            public EnableCommand(Item state, UndoableCommand.LogBlock logInfo)
                : base(logInfo)
            {
                ValidationException.RequireNonNull(new object[] { state });
                owner = state;
            }

            //Empty func
            protected override void Validate(CommandState cmdState)
            {
            }

            /// <summary>
            /// Set enabled to true
            /// </summary>
            protected override void InternalExecute()
            {
                // The prior flag is captured at execute time. Redo does not capture it again, so
                // an Undo after Redo restores the value first captured.
                previousEnabled = owner.enabled;
                owner.enabled = true;
            }

            protected override void InternalUndo()
            {
                owner.enabled = previousEnabled;
            }

            protected override void InternalRedo()
            {
                owner.enabled = true;
            }

            protected override String GetLoggingInfo()
            {
                return "resource = " + owner + StringDecoder.Decode("}t");
            }
        }


	/// <summary>
	/// Command: sets the level from a rating and fills the primary tally accordingly. 
	/// Supports undo/redo.
	/// </summary>
	public class SetLevelCommand : UndoableCommand
	{
		private int rating;
		/// <summary>
		/// Filled by InternalExecute and restored by InternalUndo.
		/// </summary>
		private int previousLevel;
		private int newLevel;
		private int maxRating;
		private Item owner = null;
		/// <summary>
		/// Created by InternalExecute, so InternalUndo and InternalRedo rely on Execute having run
		/// first.
		/// </summary>
		private UndoableCommand tallyCommand = null;

		public SetLevelCommand(Item state, int rating, int maxRatingValue,
			UndoableCommand.LogBlock logInfo)
			: base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { state });
			owner = state;
			this.rating = rating;
			this.maxRating = maxRatingValue;
		}

		protected override void Validate(CommandState cmdState)
		{
		}

		/// <summary>
		/// Perform change in level.
		/// </summary>
		protected override void InternalExecute()
		{
			// Records the level before any change so Undo can put it back.
			previousLevel = owner.level;

			// With maxRating 5: rating 5 fills with 5 and sets level 5; rating 4 fills with 2 and
			// sets level 3; any other rating, including one above 5, fills with 0 and sets level
			// 1.
			if (rating == maxRating)
			{
				tallyCommand = new SlidingSumWindow.WindowFillCommand(owner.primaryTally, 5, 1, Log());
				newLevel = 5;
			}
			else if (rating == maxRating - 1)
			{
				tallyCommand = new SlidingSumWindow.WindowFillCommand(owner.primaryTally, 2, 1, Log());
				newLevel = 3;
			}
			else
			{
				tallyCommand = new SlidingSumWindow.WindowFillCommand(owner.primaryTally, 0, 1, Log());
				newLevel = 1;
			}
			// The tally fill runs before the level is set; Undo reverses the fill and then
			// restores the old level.
			tallyCommand.Execute();
			owner.level = newLevel;
		}

		protected override void InternalUndo()
		{
			tallyCommand.Undo();
			owner.level = previousLevel;
		}

		protected override void InternalRedo()
		{
			tallyCommand.Redo();
			owner.level = newLevel;
		}

		protected override String GetLoggingInfo()
		{
			return "resource = " + owner + StringDecoder.Decode("}t");
		}
	}

	/// <summary>
	/// Command: disables an enabled item and shifts both of its tallies.
	/// Supports undo/redo.
	/// </summary>
	public class DisableCommand : UndoableCommand
	{
		private Item owner = null;
		private CompositeCommand group = null;
		private bool wasEnabled = false;

		public DisableCommand(Item state, UndoableCommand.LogBlock logInfo)
			: base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { state });
			owner = state;
			// The group is built once at construction: shift the primary tally, then the
			// secondary. Undo and Redo then act on those same two shift commands.
			group = new CompositeCommand(logInfo);
			group.Add(new SlidingSumWindow.WindowShiftCommand(state.primaryTally, Log()));
			group.Add(new SlidingSumWindow.WindowShiftCommand(state.secondaryTally, Log()));
			// Captured at construction. If the item was disabled then, Execute, Undo and Redo all
			// do nothing, even if it is enabled later.
			wasEnabled = owner.enabled;
		}

		protected override void Validate(CommandState cmdState)
		{
		}

		protected override void InternalExecute()
		{
			if (wasEnabled)
			{
				owner.enabled = false;
				group.Execute();
			}
		}

		protected override void InternalUndo()
		{
			if (wasEnabled)
			{
				// Undo restores the flag and then undoes both shifts through the group.
				owner.enabled = true;
				group.Undo();
			}
		}

		protected override void InternalRedo()
		{
			if (wasEnabled)
			{
				owner.enabled = false;
				group.Redo();
			}
		}

		protected override String GetLoggingInfo()
		{
			return "resource = " + owner + StringDecoder.Decode("}t");
		}
	}
}//Class Item
