using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

/// <summary>
/// A record of recent changes.
/// 
/// Specifically records the last change time and the last 3 changes.
/// </summary>
[Serializable]
public class RecentLog : ISerializable	
{
	private ArrayList mChangeRecords;
	private DateTime mLastChange;
	private ChangeHandler recordChangeEvent;

	public RecentLog() 
	{
		mChangeRecords = new ArrayList(3);
		mLastChange = DateTime.MinValue;
	}

	#region ISerializable Members

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u0017?));=?)\u00057?));=?)"), mChangeRecords);
	}

	/// <summary>
	/// Used by deserialisation.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected RecentLog(SerializationInfo info, StreamingContext context)
	{
		mChangeRecords = (ArrayList) 
			info.GetValue(StringDecoder.Decode("\u0017?));=?)\u00057?));=?)"), typeof(ArrayList));
		mLastChange = DateTime.MinValue;
	}

	#endregion

	/// <summary>
	/// Add the message to my list. Fires a change event.
	/// </summary>
	/// <param name="message">Must not be null.</param>
	public void AddEntry(string message)
	{
		ValidationException.RequireNonNull(new object[] { message });

		// Remove oldest change if we already have 3.
		if (mChangeRecords.Count == 3)
		{
			mChangeRecords.RemoveAt(2);
		}

		mLastChange = DateTime.Now;

		StringBuilder changes = new StringBuilder(mLastChange.ToString());
		changes.Append(StringDecoder.Decode("WP"));
		changes.Append(message);
		mChangeRecords.Insert(0, changes.ToString());
		
		if (recordChangeEvent != null) recordChangeEvent();
	}

	public ArrayList GetEntries()
	{
		return ArrayList.ReadOnly(mChangeRecords);
	}

	public DateTime GetLastUpdated()
	{
		return mLastChange;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChangeHandler(ChangeHandler handler)
	{
		recordChangeEvent += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChangeHandler(ChangeHandler handler)
	{
		recordChangeEvent -= handler;
	}

	public delegate void ChangeHandler();
}
