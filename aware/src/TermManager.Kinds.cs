using System;
using System.Collections;

/// <summary>
/// Who made a term, as the term lists show it.
/// </summary>
public enum TermKind
{
	Custom,
	Automatic
}

public partial class TermManager
{
	public partial class TermItem
	{
		private TermKind kind;
	}

	public partial class TermChangeEventArgs
	{
		/// <summary>
		/// What happened to the terms.
		/// </summary>
		public enum TermChangeAction
		{
			Changing,
			Refreshed,
			Added,
			Changed,
			Removed
		}

		private TermChangeAction action;
	}

	private static void InitializeTables()
	{	lock (_lock)
		{	_kindTable = new Hashtable();
			_kindTable[WordPair.PairKind.User] = TermKind.Custom;
			_kindTable[WordPair.PairKind.Automatic] = TermKind.Automatic;
			_actionTable = new Hashtable();
			_actionTable[TermIndex.TermChangedEventArgs.TermChangeKind.TERM_ADDED] = TermChangeEventArgs.TermChangeAction.Added;
			_actionTable[TermIndex.TermChangedEventArgs.TermChangeKind.TERM_CHANGED] = TermChangeEventArgs.TermChangeAction.Changed;
			_actionTable[TermIndex.TermChangedEventArgs.TermChangeKind.TERM_DELETED] = TermChangeEventArgs.TermChangeAction.Removed;
			_initialized = true; }
	}
	private TermKind ToTermKind(WordPair.PairKind kind)
	{	return (TermKind)_kindTable[kind]; }
	private TermChangeEventArgs.TermChangeAction ModificationType(TermIndex.TermChangedEventArgs.TermChangeKind changeType)
	{	return (TermChangeEventArgs.TermChangeAction)_actionTable[changeType]; }
}
