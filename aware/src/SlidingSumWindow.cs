using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

/// <summary>
/// Simulates a sliding window, where the window size is fixed at construction,
/// and keeps the sum of the entries in the window.
/// </summary>
[Serializable]
public partial class SlidingSumWindow :ISerializable
{

	/// <summary>To satisfy ISerializable interface</summary>
	protected SlidingSumWindow(System.Runtime.Serialization.SerializationInfo info, 
		System.Runtime.Serialization.StreamingContext context)
	{
		this.qBuffer = (int[])info.GetValue(StringDecoder.Decode("\u001E;.;\r34>5-\u0005-34>5-"), typeof(int[]));
		this.qTotal = info.GetInt32(StringDecoder.Decode("\u001E;.;\r34>5-\u0005)/7"));
		this.qHead = info.GetInt32(StringDecoder.Decode("\u001E;.;\r34>5-\u00059/((?4.\n5)3.354"));
	}


	/// <summary>To satisfy the ISerializable interface</summary>
	public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u001E;.;\r34>5-\u0005-34>5-"), this.qBuffer);
		info.AddValue(StringDecoder.Decode("\u001E;.;\r34>5-\u0005)/7"), this.qTotal);
		info.AddValue(StringDecoder.Decode("\u001E;.;\r34>5-\u00059/((?4.\n5)3.354"), this.qHead);
	}


	/// <summary>
	/// <CODE>windowSize</CODE> is the size of the moving window you want to track.
	/// </summary>
	/// <param name="windowSize"></param>
	public SlidingSumWindow(int windowSize)
	{
		if (windowSize <= 0)
		{
			throw new ValidationException("windowSize was <= 0");
		}

		this.qBuffer = new int[windowSize];

		for (int k = 0; k < windowSize; k++)
		{
			this.qBuffer[k] = 0;
		}

		this.qTotal = 0;
		this.qHead = 0;
	}


	/// <summary>
	/// Shifts the window by one space in the text.  Returns the value in the space
	/// vacated at the beginning of the window.
	/// </summary>
	/// <returns>Returns the value in the space vacated at the beginning of the window.</returns>
	private int QPop()
	{
		this.qHead = (this.qHead + 1) % this.qBuffer.Length;
		int retVal = this.qBuffer[this.qHead];
		this.qTotal -= retVal;
		this.qBuffer[this.qHead] = 0;
		return retVal;
	}
	/// <summary>
	/// Unshifts the window by one space in the text.  Kind of acts like a stack
	/// with general access.
	/// </summary>
	/// <param name="pushedOn"></param>
	private void QUntop(int pushedOn)
	{
		this.qTotal -= this.qBuffer[qHead];
		this.qBuffer[qHead] = pushedOn;
		this.qTotal += pushedOn;
		this.qHead = (this.qHead - 1 + this.qBuffer.Length) % this.qBuffer.Length;
	}
	/// <summary>
	/// Fills up to lastEntry empty slots before the head with toFill.
	/// </summary>
	/// <param name="lastEntry">the last number of entries to be qBuffered.</param>
	/// <param name="toFill">The integer used to fill in those entries.</param>
	private void QBufferInit(int lastEntry, int toFill)
	{
		if (lastEntry < 0)
		{
			throw new ValidationException("lastEntry must be positive.");
		}

		int finish = (lastEntry > this.qBuffer.Length) ? this.qBuffer.Length : lastEntry;

		for (int i = 1; i <= finish; i++)
		{
			int pos = (this.qHead - i + this.qBuffer.Length) % this.qBuffer.Length;
			if (this.qBuffer[pos] == 0)
			{
				this.qBuffer[pos] = toFill;
				this.qTotal += toFill;
			}
		}

	}


	/// <summary>
	/// Replaces all the entries in the window with those of an int[] of the same length
	/// and recomputes the sum.
	/// </summary>
	/// <param name="copyTo"></param>
	private void QBufferDeepCopyTo(int[] copyTo)
	{
		object[] tempVar = new object[] { copyTo };
		ValidationException.RequireNonNull(tempVar);
		if (copyTo.Length != this.qBuffer.Length)
		{
			throw new ValidationException("copyTo must be same size as qBuffer.");
		}

		this.qTotal = 0;
		for (int i = 0; i < copyTo.Length; i++)
		{
			this.qBuffer[i] = copyTo[i];
			this.qTotal += copyTo[i];
		}
	}


	/// <summary>
	/// Turns the newest entry, the one just before the head, into its opposite.
	/// </summary>
	private void Swap()
	{
		int last = (this.qHead - 1 + this.qBuffer.Length) % this.qBuffer.Length;
		this.qTotal -= 2 * this.qBuffer[last];
		this.qBuffer[last] = -this.qBuffer[last];
	}

	/// <summary>
	/// Reverses Swap.
	/// </summary>
	private void UndoSwap()
	{
		this.Swap();
	}


	[System.Runtime.CompilerServices.SpecialName]
	public int Sum()
	{
		return this.qTotal;
	}


	/// <summary>Commands that operate on sliding windows.</summary>
	public class WindowShiftCommand : UndoableCommand
	{
		private int mDeleted;
		private SlidingSumWindow swindow = null;

		public WindowShiftCommand(SlidingSumWindow dataWindow, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			object[] tempVar = new object[] { dataWindow };
			ValidationException.RequireNonNull(tempVar);
			swindow = dataWindow;
		}

		protected override void Validate(UndoableCommand.CommandState cmdState) { }


		protected override void InternalExecute()
		{
			this.mDeleted = this.swindow.QPop();
		}
		protected override void InternalUndo()
		{
			this.swindow.QUntop(mDeleted);
		}
		protected override void InternalRedo()
		{
			this.swindow.QPop();
		}
		protected override String GetLoggingInfo()
		{
			return "";
		}
	}


	/// <summary>Commands that operate on sliding windows.</summary>
	public class WindowSwapCommand : UndoableCommand
	{
		private SlidingSumWindow swindow = null;

		public WindowSwapCommand(SlidingSumWindow dataWindow, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			object[] tempVar = new object[] { dataWindow };
			ValidationException.RequireNonNull(tempVar);
			swindow = dataWindow;
		}


		protected override void Validate(UndoableCommand.CommandState cmdState) { }

		protected override void InternalExecute()
		{
			this.swindow.Swap();
		}
		protected override void InternalUndo()
		{
			this.swindow.UndoSwap();
		}
		protected override void InternalRedo()
		{
			this.swindow.Swap();
		}
		protected override String GetLoggingInfo()
		{
			return "";
		}
	}


	/// <summary>Commands that operate on sliding windows.</summary>
	public class WindowFillCommand : UndoableCommand
	{
		private int mPositionsInserted;
		private int mInitialValue;
		private int[] mOldWindow;
		private SlidingSumWindow swindow = null;

		public WindowFillCommand(SlidingSumWindow dataWindow, int numPositionsInitialized, int initialValue, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			object[] tempVar = new object[] { dataWindow };
			ValidationException.RequireNonNull(tempVar);
			if (numPositionsInitialized < 0)
			{
				throw new ValidationException("numPositionsToChange must be positive.");
			}

			swindow = dataWindow;
			mPositionsInserted = numPositionsInitialized;
			mInitialValue = initialValue;
			mOldWindow = new int[swindow.qBuffer.Length];
			for (int i = 0; i < swindow.qBuffer.Length; i++)
			{
				mOldWindow[i] = swindow.qBuffer[i];
			}
		}


		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
		}
		protected override void InternalExecute()
		{
			this.swindow.QBufferInit(mPositionsInserted, mInitialValue);
		}
		protected override void InternalUndo()
		{
			this.swindow.QBufferDeepCopyTo(this.mOldWindow);
		}
		protected override void InternalRedo()
		{
			this.swindow.QBufferInit(mPositionsInserted, mInitialValue);
		}
		protected override String GetLoggingInfo()
		{
			return "";
		}
	}


	private int[] qBuffer;
	private int qTotal;
	private int qHead;
}
