/*
 * Singleton facade that lets a front end read, watch and change the term collection owned by an
 * object found by uid. Most public methods hand a private helper and its boxed arguments to the
 * inherited Invoke. Rating, add-missing and remove calls instead pass a TermStrategy through a
 * RatingCalculator bound to the private Invoke overload. Strategies filter the given TermItems,
 * build one composite undoable command and record it in CommandHistory, so a request that changes
 * nothing records nothing. Listeners registered per collection receive TermChangeEventArgs built
 * from the collection's own events, tagged with the uid they registered under.
 */
using AWARE;
using com.renbeNor.aware.domainFacade;
using System;
using System.Collections;
using System.Threading;

public partial class TermManager : SynchronizeInvokeBase
{
	/// <summary>
	/// Checked by the constructor to decide whether the static tables must be built.
	/// </summary>
	private static bool _initialized;

	private static TermManager _instance = null;
	/// <summary>
	/// Guards creation of the single instance in GetInstance.
	/// </summary>
	private static object _lock = new object();
	private static IDictionary _kindTable;
	private static IDictionary _actionTable;

	/// <summary>
	/// Maps a collection UID to its listener delegate and the uid it was registered with.
	/// NotifyListeners reads it, and DetachTermHandlersHelper removes entries from it.
	/// </summary>
	private EventBridge _handlers;

	/// <summary>
	/// Called by GetInstance while it holds _lock.
	/// </summary>
	protected TermManager()
	{	if (!_initialized)
		{	InitializeTables(); }
		_handlers = new EventBridge(); }

	public partial class TermItem
	{
		#region Construction
		/// <summary>
		/// Snapshot of one term: rank, text, custom flag and kind come from the WordPair, with the
		/// kind mapped through the singleton, and the selected state comes from AnchoredQuery for
		/// the given rating.
		/// </summary>
		public TermItem(TermIndex collection, WordPair term, int systemLevel, int rating)
		{	this._systemLevel = systemLevel;
			this._rank = term.GetRank();
			this._rating = rating;
			this._text = term.GetSecondaryText();
			this.kind = TermManager.GetInstance().ToTermKind(term.GetKind());
			this._custom = term.GetFlagged();
			this._selected = AnchoredQuery.IsSelected(collection, term, rating);
		}
		/// <summary>
		/// Builds an unplaced custom term from user text. Level, rank and rating are -1, so
		/// IsDefined is false, and text that SplitStrict yields no parts for raises a
		/// CategorizedException.
		/// </summary>
		public TermItem(string text)
		{	this._systemLevel = -1;
			this._rank = -1;
			this._rating = -1;
			this._custom = false;
			this._selected = false;
			string[] parts = SearchTerm.SplitStrict(text);
			if (parts == null || parts.Length == 0)
			{	throw new CategorizedException(Resources.ParseError); }
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string part in parts)
			{	sb.Append(part);
				sb.Append(StringDecoder.Decode("z")); }
			// Each part is followed by the decoded separator, and Trim strips leading and trailing
			// whitespace from the joined result.
			_text = sb.ToString().Trim();
			kind = TermKind.Custom;
		}
		#endregion
		private string _text;
		private int _systemLevel;
		private int _rank;
		private int _rating;
		private bool _custom, _selected;
		#region Public accessors
		public int SystemLevel
		{	get
			{	return _systemLevel; }
		}
		public int Rating
		{	get
			{	return _rating; }
		}
		/// <summary>
		/// True only for items built from a WordPair whose rank is not -1; items built from text
		/// always report false.
		/// </summary>
		public bool IsDefined
		{	get
			{	return _rank != -1; }
		}
		public bool IsSystemEquivalent
		{	get
			{	return _selected; }
		}
		public string Text
		{	get
			{	return _text; }
		}
		public TermKind MatchType
		{	get
			{	return kind; }
		}
		public bool IsCustom()
		{	return _custom;
		}
		public bool IsCustomTerm()
		{	return IsCustom();
		}
		#endregion
	}


	#region Public methods
	/// <summary>
	/// Registers changeDelegate for the collection behind uid and returns the current TermItem
	/// list, so the caller starts from a full snapshot and then receives change events.
	/// </summary>
	public IList ListenForTerms(ulong uid, TermChangeHandler changeDelegate)
	{	return (IList)Invoke(
			new TermsListInvoker(ListenForTermsHelper),
			new object[] { uid, changeDelegate });
	}
	private IList ListenForTermsHelper(ulong uid, TermChangeHandler changeDelegate)
	{	ValidationException.RequireNonNull(changeDelegate);

		// Removing before adding keeps one subscription per handler even when the same uid is
		// listened to twice. Delegate equality matches these fresh delegates to earlier ones by
		// target and method.
		TermIndex terms = TermManager.GetTermCollection(uid);
		terms.RemoveChanging(new EventHandler(OnTermsChanging));
		terms.RemoveRefreshed(new EventHandler(OnTermsRefreshed));
		terms.RemoveTermChanged(new TermIndex.TermChangedHandler(OnTermChanged));
		_handlers.RemoveDelegate(terms.UID, changeDelegate);

		terms.AddChanging(new EventHandler(OnTermsChanging));
		terms.AddRefreshed(new EventHandler(OnTermsRefreshed));
		terms.AddTermChanged(new TermIndex.TermChangedHandler(OnTermChanged));
		// The entry is keyed by the collection's UID, while uid is stored as the sender that
		// NotifyListeners passes back to the delegate.
		_handlers.AddDelegate(terms.UID, uid, changeDelegate);

		return GetTermsHelper(uid);
	}
	public void DetachTermHandlers(ulong uid, TermChangeHandler changeDelegate)
	{	Invoke(
			new TermsActionInvoker(DetachTermHandlersHelper),
			new object[] { uid, changeDelegate });
	}
	private void DetachTermHandlersHelper(
			ulong uid, TermChangeHandler changeDelegate)
	{	ValidationException.RequireNonNull(changeDelegate);

		TermIndex terms = TermManager.GetTermCollection(uid);
		_handlers.RemoveDelegate(terms.UID, changeDelegate);

		// Collection events are unhooked only once no presentation is left for this collection.
		if (_handlers[terms.UID] == null)
		{	terms.RemoveChanging(new EventHandler(OnTermsChanging));
			terms.RemoveRefreshed(new EventHandler(OnTermsRefreshed));
			terms.RemoveTermChanged(new TermIndex.TermChangedHandler(OnTermChanged)); }
	}
	public IList GetTerms(ulong uid)
	{	return (IList)Invoke(new TermsGetter(GetTermsHelper), new object[] { uid });
	}
	/// <summary>
	/// Walks the collection by index and wraps each pair, with its rank and rating, in a TermItem;
	/// an empty collection gives an empty list.
	/// </summary>
	private IList GetTermsHelper(ulong uid)
	{	TermIndex terms = TermManager.GetTermCollection(uid);
		IdentifiedObject.GetByUid(uid);

		System.Collections.ArrayList results =
				new System.Collections.ArrayList();

		int index = 0;
		TermItem item = null;
		while (index < terms.TermCount)
		{	WordPair term = terms.TermAt(index);
			item = new TermItem(terms, term, terms.RankAt(index), terms.RatingAt(index));
			results.Add(item);
			index++; }
		return results;
	}
	/// <summary>
	/// RatingCalculator binds to the private Invoke(TermStrategy) overload, so the inherited Invoke
	/// runs the strategy, which records a command only if one is built.
	/// </summary>
	public void SetTermRating(ulong uid, System.Collections.IList termsList, int rating)
	{	Invoke(new RatingCalculator(Invoke), new object[] { new SetRatingStrategy(uid, termsList, rating) });
	}
	public void ResetTermRatings(ulong uid, System.Collections.IList termsList)
	{	Invoke(new RatingCalculator(Invoke), new object[] { new ResetRatingStrategy(uid, termsList) });
	}
	public void AddTerms(ulong uid, System.Collections.ArrayList termsList)
	{	Invoke(new AddTermsInvoker(AddTermsHelper), new object[] { uid, termsList });
	}
	/// <summary>
	/// Adds each given term as a new User pair at the collection's maximum level. An empty list
	/// returns before anything is looked up or recorded.
	/// </summary>
	private void AddTermsHelper(ulong uid, System.Collections.ArrayList termsList)
	{	ValidationException.RequireNonNull(termsList);
		ValidationException.RequireElementsOfType(termsList, typeof(TermItem));

		if (termsList.Count == 0)
		{	return; }

		TermIndex terms = TermManager.GetTermCollection(uid);
		IdentifiedObject owner = IdentifiedObject.GetByUid(uid);
		SearchQuery query = null;
		// Only a SearchQuery owner has a term registry, and there the matching item's level is
		// also set to the maximum.
		if (owner is SearchQuery)
		{	query = (SearchQuery)owner; }

		// The title is formatted with the term count and its plural suffix. Every sub-command
		// shares the composite's log block through co.Log(), and the batch is recorded as a single
		// entry.
		CompositeCommand co = new CompositeCommand(string.Format(
				Resources.AddingTermsCommand,
				termsList.Count,
				PluralSuffixProvider.GetPluralSuffix(termsList.Count)),
			null);
		foreach (TermItem term in termsList)
		{	co.Add(new TermIndex.AddTermCommand(terms, term.Text, WordPair.PairKind.User, terms.MaxLevel, co.Log()));
			if (query != null)
			{	co.Add(new Item.SetLevelCommand(
						query.GetTermRegistry().FindItem(term.Text), terms.MaxLevel, terms.MaxLevel,
						co.Log())); } }
		CommandHistory.Instance().Record(co, StringDecoder.Decode(";>>z.?(7"));
	}
	/// <summary>
	/// Through AddTermsStrategy only terms that are not already enabled get an EnableTermCommand.
	/// </summary>
	public void AddMissingTerms(ulong uid, System.Collections.IList termsList)
	{	Invoke(new RatingCalculator(Invoke), new object[] { new AddTermsStrategy(uid, termsList) });
	}
	/// <summary>
	/// Through RemoveTermsStrategy only currently enabled terms get a DisableTermCommand.
	/// </summary>
	public void RemoveExistingTerms(ulong uid, System.Collections.IList termsList)
	{	Invoke(new RatingCalculator(Invoke), new object[] { new RemoveTermsStrategy(uid, termsList) });
	}
	public System.Collections.ArrayList ImportTerms(ulong uid, string fileName)
	{	return (System.Collections.ArrayList)Invoke(new ImportTermsInvoker(ImportTermsHelper),
			new object[] { uid, fileName });
	}
	private System.Collections.ArrayList ImportTermsHelper(ulong uid, string fileName)
	{	ValidationException.RequireNonNull(fileName);

		throw new CategorizedException(Resources.ImportNotSupported);
	}
	public void ExportTerms(ulong uid, string fileName)
	{	Invoke(new ExportTermsInvoker(ExportTermsHelper), new object[] { uid, fileName });
	}
	private void ExportTermsHelper(ulong uid, string fileName)
	{	ValidationException.RequireNonNull(fileName);

		throw new CategorizedException(Resources.ExportNotSupported);
	}
	public bool HasTerms(ulong uid)
	{	return (bool)Invoke(new HasTermsInvoker(HasTermsHelper), new object[] { uid });
	}
	private bool HasTermsHelper(ulong uid)
	{	TermIndex terms = TermManager.GetTermCollection(uid);
		return terms.TermCount > 0;
	}
	public void ReplaceTerm(ulong uid, string oldString, string newString)
	{	Invoke(new TermManager.ReplaceTermInvoker(ReplaceTermHelper), new object[] { uid, oldString, newString }); }
	/// <summary>
	/// Pairs whose secondary text matches count as no change, and nothing is recorded. Otherwise
	/// one ReplaceTermCommand with no log block is recorded.
	/// </summary>
	private void ReplaceTermHelper(ulong uid, string termString, string newTermString)
	{	ValidationException.RequireNonNull(termString, newTermString);

		WordPair oldTerm = new WordPair(termString);
		WordPair newTerm = new WordPair(newTermString);
		if (oldTerm.GetSecondaryText() == newTerm.GetSecondaryText())
		{	return; }

		UndoableCommand command = new TermIndex.ReplaceTermCommand(
				GetTermCollection(uid), termString, newTermString, null);
		CommandHistory.Instance().Record(command, StringDecoder.Decode("?>3.z.?(7")); }
	/// <summary>
	/// The target rating is one above the source term's level, capped at MaxLevel. It is computed
	/// once and applied to every term in the list.
	/// </summary>
	public virtual void IncrementAndMatchRatings(ulong uid, System.Collections.IList termsList, TermItem sourceTerm)
	{	Invoke(new RatingCalculator(Invoke),
			new object[] { new IncrementRatingStrategy(uid, termsList, sourceTerm) }); }
	/// <summary>
	/// The target rating is one below the source term's level, floored at MinLevel, and is shared
	/// by all listed terms.
	/// </summary>
	public virtual void DecrementAndMatchRatings(ulong uid, System.Collections.IList termsList, TermItem sourceTerm)
	{	Invoke(new RatingCalculator(Invoke),
			new object[] { new DecrementRatingStrategy(uid, termsList, sourceTerm) }); }
	#endregion
	#region Private methods
	private void OnTermsChanging(object collection, EventArgs unusedArgs)
	{	NotifyListeners((collection as TermIndex).UID, new TermChangeEventArgs(TermChangeEventArgs.TermChangeAction.Changing, null, null)); }
	private void OnTermsRefreshed(object collection, EventArgs unusedArgs)
	{	NotifyListeners((collection as TermIndex).UID, new TermChangeEventArgs(TermChangeEventArgs.TermChangeAction.Refreshed, null, null)); }
	/// <summary>
	/// Translates a collection change into TermItems for the new term and, when present, the
	/// previous one, then forwards them with the mapped change type.
	/// </summary>
	private void OnTermChanged(TermIndex collection, TermIndex.TermChangedEventArgs termArgs)
	{	TermItem term = new TermItem(
				collection, termArgs.Term,
				termArgs.SystemLevel, termArgs.Rating);
		TermItem old = null;
		if (termArgs.OldTerm != null)
		{	old = new TermItem(
					collection, termArgs.OldTerm, termArgs.OldSystemLevel, termArgs.OldRating); }
		NotifyListeners(collection.UID,
			new TermChangeEventArgs(ModificationType(termArgs.ChangeType), term, old)); }
	/// <summary>
	/// Throws ValidationException when no listener is registered for the collection. Otherwise it
	/// calls the stored delegate with the registered sender uid and the args.
	/// </summary>
	private void NotifyListeners(ulong uid, TermChangeEventArgs args)
	{	EventBridge.Presentation entry = _handlers[uid];
		if (entry == null)
		{	throw new ValidationException(Resources.ModuleStateBad); }

		Delegate del = entry.Delegate;
		object[] inputs = new object[2];
		inputs[0] = entry.SenderUID;
		inputs[1] = args;
		EventBridge.Invoke(del, inputs);
	}
	/// <summary>
	/// Throws ValidationException when GetByUid yields nothing or an object that is not an
	/// ITermCollectionHolder.
	/// </summary>
	private static TermIndex GetTermCollection(ulong uid)
	{	TermIndex terms = null;

		ITermCollectionHolder holder = IdentifiedObject.GetByUid(uid) as ITermCollectionHolder;
		if (holder != null)
		{	terms = holder.TermCollection; }
		else
		{	throw new ValidationException(Resources.ModuleStateBad); }

		return terms;
	}
	/// <summary>
	/// A null command means no listed term needed the change, so the history is left untouched.
	/// </summary>
	private void Invoke(TermStrategy strategy)
	{	UndoableCommand command = strategy.BuildCommand();
		if (command != null)
		{	CommandHistory.Instance().Record(command, strategy.Descriptor); }
	}
	#endregion
	#region Properties
	/// <summary>
	/// Creates the instance lazily on the first call. Monitor.Enter/Exit inside try/finally gives
	/// the same guard as a lock statement.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public static TermManager GetInstance()
	{	TermManager instance;
		Monitor.Enter(_lock);
		try
		{	if (_instance == null)
			{	_instance = new TermManager(); }
			instance = _instance;
		}
		finally
		{	Monitor.Exit(_lock); }
		return instance;
	}
	#endregion
}
public partial class TermManager : SynchronizeInvokeBase
{
	#region Helper classes
	/// <summary>
	/// Template for list operations: subclasses decide per term whether it applies and which
	/// command to create, and BuildCommand combines the terms that apply.
	/// </summary>
	private abstract class TermStrategy
	{
		#region Construction
		/// <summary>
		/// Rejects a null list or any element that is null or not a TermItem. The collection itself
		/// is looked up lazily through Terms.
		/// </summary>
		public TermStrategy(ulong uid, IList termsList)
		{	ValidationException.RequireNonNull(termsList);
			ValidationException.RequireElementsOfType(termsList, typeof(TermItem));

			_uid = uid;
			_terms = termsList;
			_collection = null; }
		#endregion
		#region Abstract methods
		protected abstract bool IsOperable(TermIndex terms, string termText);
		protected abstract UndoableCommand CreateCommand(
				TermIndex terms, string termText, UndoableCommand.LogBlock loggingInfo);
		#endregion
		#region Abstract properties
		public abstract string Descriptor { get; }
		protected abstract string LogMessage { get; }
		#endregion
		#region Public methods
		/// <summary>
		/// Returns null for an empty list or when no term passes IsOperable. Example:
		/// AddTermsStrategy given three terms, two already enabled, yields a composite holding one
		/// EnableTermCommand, titled with count 1.
		/// </summary>
		public UndoableCommand BuildCommand()
		{	if (_terms.Count == 0)
			{	return null; }

			System.Collections.ArrayList usable = new System.Collections.ArrayList();
			foreach (TermItem term in _terms)
			{	if (IsOperable(Terms, term.Text))
				{	usable.Add(term.Text); } }
			if (usable.Count == 0)
			{	return null; }

			CompositeCommand command = new CompositeCommand(
				string.Format(LogMessage, usable.Count, PluralSuffixProvider.GetPluralSuffix(usable.Count)),
				null);
			foreach (string termText in usable)
			{	command.Add(CreateCommand(
						Terms, termText, command.Log())); }
			return command;
		}
		#endregion
		#region Protected properties
		protected ulong UID
		{	[System.Runtime.CompilerServices.SpecialName]
			get
			{	return _uid; }
		}
		/// <summary>
		/// Resolved on first access and cached. GetTermCollection already throws for a missing
		/// holder, and the null check covers a holder whose collection is null.
		/// </summary>
		protected TermIndex Terms
		{	[System.Runtime.CompilerServices.SpecialName]
			get
			{	if (_collection == null)
				{	_collection = GetTermCollection(UID);
					if (_collection == null)
					{	throw new ValidationException(Resources.ModuleStateBad); } }
				return _collection; }
		}
		#endregion
		#region Data members
		private ulong _uid;
		private IList _terms;
		private TermIndex _collection;
		#endregion
	}
	private class AddTermsStrategy : TermStrategy
	{
		#region Construction
		public AddTermsStrategy(ulong uid, IList termsList) : base(uid, termsList)
		{}
		#endregion
		#region Protected methods
		protected override bool IsOperable(TermIndex terms, string termText)
		{	return !terms.IsEnabled(termText); }
		protected override UndoableCommand CreateCommand(
				TermIndex terms, string termText, UndoableCommand.LogBlock loggingInfo)
		{	return new TermIndex.EnableTermCommand(terms, termText, loggingInfo); }
		#endregion
		#region Properties
		public override string Descriptor
		{	get
			{	return Resources.AddTermDesc; }
		}
		protected override string LogMessage
		{	get
			{	return Resources.AddingTermCommand; }
		}
		#endregion
	}
	private class RemoveTermsStrategy : TermStrategy
	{
		#region Construction
		public RemoveTermsStrategy(ulong uid, IList termsList) : base(uid, termsList)
		{}
		#endregion
		#region Protected methods
		protected override bool IsOperable(TermIndex terms, string termText)
		{	return terms.IsEnabled(termText); }
		protected override UndoableCommand CreateCommand(
				TermIndex terms, string termText, UndoableCommand.LogBlock loggingInfo)
		{	return new TermIndex.DisableTermCommand(terms, termText, loggingInfo); }
		#endregion
		#region Properties
		public override string Descriptor
		{	get
			{	return StringDecoder.Decode("(?).5(?z.?(7)"); }
		}
		protected override string LogMessage
		{	get
			{	return Resources.RemovingTermCommand; }
		}
		#endregion
	}
	/// <summary>
	/// Applies one explicit rating to each term. Subclasses pass int.MinValue through the protected
	/// constructor and supply the rating later through DetermineRating.
	/// </summary>
	private class SetRatingStrategy : TermStrategy
	{
		#region Construction
		/// <summary>
		/// Only -1 is rejected here; int.MinValue passes and marks the rating as not yet
		/// determined.
		/// </summary>
		public SetRatingStrategy(ulong uid, IList termsList, int rating) : base(uid, termsList)
		{	if (rating == -1)
			{	throw new ValidationException(Resources.BadChangeRatingCommand); }
			_rating = rating; }
		protected SetRatingStrategy(ulong uid, IList termsList)
			: this(uid, termsList, int.MinValue)
		{}
		#endregion
		#region Protected methods
		/// <summary>
		/// A term is touched when it is enabled or when its rating differs. Reading Rating here
		/// fixes the rating on the first term checked.
		/// </summary>
		protected override bool IsOperable(TermIndex terms, string termText)
		{	return
				terms.IsEnabled(termText) ||
				terms.GetTermRating(termText) != Rating; } //Rating is different
		/// <summary>
		/// Builds up to three steps per term: disable it if enabled, set the rating if different,
		/// and for a SearchQuery owner set the registry item's level to the rating, also passing
		/// MaxLevel.
		/// </summary>
		protected override UndoableCommand CreateCommand(
				TermIndex terms, string termText, UndoableCommand.LogBlock loggingInfo)
		{	CompositeCommand command = new CompositeCommand(loggingInfo);
			if (terms.IsEnabled(termText)) {
				command.Add(new TermIndex.DisableTermCommand(terms, termText, loggingInfo)); }
			if (terms.GetTermRating(termText) != Rating)
			{	command.Add(new TermIndex.SetRatingCommand(terms, termText, Rating, loggingInfo));
				SearchQuery search = (IdentifiedObject.GetByUid(UID) as SearchQuery);
				if (search != null)
				{	command.Add(new Item.SetLevelCommand(
							search.GetTermRegistry().FindItem(termText),
							Rating,
							terms.MaxLevel,
							loggingInfo)); } }
			return command; }
		/// <summary>
		/// The base version returns the stored value, so a strategy built with the sentinel that
		/// does not override this makes Rating throw.
		/// </summary>
		protected virtual int DetermineRating()
		{	return _rating; }
		#endregion
		#region Properties
		public override string Descriptor
		{	get
			{	return Resources.ChangeRatingDesc; }
		}
		protected override string LogMessage
		{	get
			{	return Resources.ChangingRatingCommand; }
		}
		/// <summary>
		/// Computed once, on first use. If DetermineRating still returns int.MinValue, a
		/// ValidationException is raised; a -1 from a subclass is accepted here although the public
		/// constructor refuses it.
		/// </summary>
		private int Rating
		{	get
			{	if (_rating == int.MinValue)
				{	_rating = DetermineRating();
					if (_rating == int.MinValue)
					{	throw new ValidationException(Resources.BadChangeRatingCommand); } }
				return _rating; }
		}
		#endregion
		private int _rating;
	}
	/// <summary>
	/// Targets the rating -1, which is allowed because it comes from DetermineRating rather than
	/// the constructor.
	/// </summary>
	private class ResetRatingStrategy : SetRatingStrategy
	{
		public ResetRatingStrategy(ulong uid, IList termsList) : base(uid, termsList)
		{ }
		protected override int DetermineRating()
		{
			return -1;
		}
		public override string Descriptor
		{
			get
			{
				return Resources.ChangeRatingToSameAsDesc;
			}
		}
		protected override string LogMessage
		{
			get
			{
				return Resources.ChangingRatingToSameAsCommand;
			}
		}
	}
	private class IncrementRatingStrategy : SetRatingStrategy
	{
		#region Attributes
		private TermItem _source;
		#endregion
		#region Construction
		public IncrementRatingStrategy(ulong uid, IList termsList, TermItem sourceTerm)
			: base(uid, termsList)
		{	ValidationException.RequireNonNull(sourceTerm);
			_source = sourceTerm; }
		#endregion
		#region Protected methods
		/// <summary>
		/// Example: a source level of 3 with MaxLevel 5 gives 4; a source level of 5 gives
		/// Math.Min(5, 6) = 5.
		/// </summary>
		protected override int DetermineRating()
		{	return Math.Min(
				Terms.MaxLevel, Terms.GetLevel(_source.Text) + 1); }
		#endregion
		#region Accesors
		public override string Descriptor
		{	get
			{	return Resources.IncrementAndMatchRatingDesc; }
		}
		protected override string LogMessage
		{	get
			{	return Resources.IncrementAndMatchRatingCommand; }
		}
		#endregion
	}

	private class DecrementRatingStrategy : SetRatingStrategy
	{
		private TermItem _source;

		public DecrementRatingStrategy(ulong uid, IList termsList, TermItem sourceTerm)
			: base(uid, termsList)
		{
			ValidationException.RequireNonNull(sourceTerm);
			_source = sourceTerm;
		}
		/// <summary>
		/// Example: a source level of 2 with MinLevel 0 gives 1; a source level of 0 gives
		/// Math.Max(0, -1) = 0.
		/// </summary>
		protected override int DetermineRating()
		{
			return Math.Max(
				Terms.MinLevel, Terms.GetLevel(_source.Text) - 1);
		}
		public override string Descriptor
		{
			get
			{
				return Resources.DecrementAndMatchRatingDesc;
			}
		}
		protected override string LogMessage
		{
			get
			{
				return Resources.DecrementAndMatchRatingCommand;
			}
		}
	}
	#endregion

	#region Event stuff
	/// <summary>
	/// Represents an event about a filter change.
	/// </summary>
	public partial class TermChangeEventArgs : EventArgs
	{
		#region Construction
		/// <summary>
		/// Term and oldTerm are null for Changing and Refreshed notifications. OldTerm is also null
		/// when the collection reported no previous term.
		/// </summary>
		public TermChangeEventArgs(TermChangeAction action, TermItem term, TermItem oldTerm)
		{	this.action = action;
			_term = term;
			_old = oldTerm; }
		#endregion
		#region Attributes
		private TermItem _term;
		private TermItem _old;
		#endregion
		#region Properties
		public TermChangeAction Action
		{	[System.Runtime.CompilerServices.SpecialName]
			get
			{	return action; }
		}
		public TermItem Term
		{	[System.Runtime.CompilerServices.SpecialName]
			get
			{	return _term; }
		}
		public TermItem OldTerm
		{	[System.Runtime.CompilerServices.SpecialName]
			get
			{	return _old; }
		}
		#endregion
	}
	/// <summary>
	/// sender is the uid given to ListenForTerms, which need not be the collection's UID.
	/// </summary>
	public delegate void TermChangeHandler(ulong sender, TermChangeEventArgs args);
	#endregion
	#region Delegate Helper Types
	/// <summary>
	/// Typed delegates for the helpers, so that each one can be passed to the inherited Invoke with
	/// an object array of arguments.
	/// </summary>
	private delegate IList TermsListInvoker(
			ulong uid, TermChangeHandler changeDelegate);
	private delegate void TermsActionInvoker(
			ulong uid, TermChangeHandler changeDelegate);
	private delegate IList TermsGetter(
			ulong uid);
	private delegate void AddTermsInvoker(
			ulong uid, System.Collections.ArrayList terms);
	private delegate System.Collections.ArrayList ImportTermsInvoker(
			ulong uid, string fileName);
	private delegate void ExportTermsInvoker(
			ulong uid, string fileName);
	private delegate bool HasTermsInvoker(
			ulong uid);
	private delegate void ReplaceTermInvoker(
			ulong uid, string termString, string newTermString);
	/// <summary>
	/// Matches the private Invoke(TermStrategy), so strategies run through the inherited Invoke
	/// just as the other helpers do.
	/// </summary>
	private delegate void RatingCalculator(TermManager.TermStrategy strategy);
	#endregion
}
