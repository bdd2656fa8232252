using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.Runtime.Serialization;

/// <summary>
///		Group of Searches held by a document. Besides the user Searches it
///		owns a hidden load Search which is not exposed as an ordinary child.
/// </summary>
/// <remarks>
///		This class constrains its children to Searches and notifies listeners
///		when Searches are added, removed or launched.
/// </remarks>
[Serializable()]
public partial class SearchGroup : DocumentItem
{
	#region Constructors

	/// <summary>
	///		Search Group constructor.
	/// </summary>
	/// <param name="parent">
	///		Document that owns this Search Group
	/// </param>
	public SearchGroup(AnnotatedDocument parent) : base(parent.UID)
	{
		isNameFixed = false;
		try
		{
			CreateDirectory(System.IO.Path.Combine(parent.FullPath(), StringDecoder.Decode("\t?;(92?)")));
		}
		catch (CategorizedException ex)
		{
			ReleaseUid();

			throw new CategorizedException(ABStrings.ABEX142, ex);
		}

		// Create the search settings object
		settings = new SearchSettings();
		// Create the load Search Group
		loadSearchGroup = CreateChild(StringDecoder.Decode("\u0014?-z\t?;(92"));
	}

	/// <summary>
	///		Deserialising constructor to be called after a serialisation event
	///		has occurred.
	/// </summary>
	/// <param name="info">
	///		Serialised object to be passed to base class.
	/// </param>
	/// <param name="context">
	///	 	<see cref="StreamingContext"/>
	/// </param>
	protected SearchGroup(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		loadSearchGroup = (SearchQuery)info.GetValue(StringDecoder.Decode("\t?;(92?)\u0005+/391\t?;(92"), typeof(SearchQuery));

		settings = (SearchSettings)info.GetValue(StringDecoder.Decode("\t?;(92?)\u0005>?<;/6.\t?..34=)"), typeof(SearchSettings));
	}

	#endregion

	#region Public Methods

	/// <summary>
	///		Gets the serialised state of this object.
	/// </summary>
	/// <param name="info">
	///		Where to serialise to.
	/// </param>
	/// <param name="context">
	///	 	<see cref="StreamingContext"/>
	/// </param>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData (info, context);
		
		info.AddValue(StringDecoder.Decode("\t?;(92?)\u0005+/391\t?;(92"), loadSearchGroup);
		info.AddValue(StringDecoder.Decode("\t?;(92?)\u0005>?<;/6.\t?..34=)"), settings);
	}
	
	/// <summary>
	///		Notifies listeners that the given Search is to be launched.
	/// </summary>
	/// <param name="sender">
	///		Object raising event.
	/// </param>
	/// <param name="search">
	///		Search associated with event.
	/// </param>
	public void NotifySearchChanged(AnnotatedDocument sender, SearchQuery search)
	{
		bool isQuickSearch = sender.GetSearchGroup().GetChildSearch().UID == search.UID;

		if (this.changedHandler != null)
		{
			this.changedHandler(sender, new SearchChangedEventArgs(SearchChangedEventArgs.SearchAction.LAUNCH_SEARCH, search, 0, isQuickSearch));
		}
	}

	/// <summary>
	///   <para>
	///		Determines whether this Search Group contains the given node.
	///  </para>
	///  <para>
	///     A Search Group's children consist not only of user Searches,
	///     but also the load Search which is hidden from the user.
	///	 </para>
	/// </summary>
	/// <param name="child">
	///		Child to be checked.
	/// </param>
	/// <returns>
	///		True if this Search Group contains the given child.
	/// </returns>
	public override bool Contains(FileSystemNode child)
	{

		ValidationException.RequireNonNull(new object[] { child });

		if (!(child is SearchQuery))
		{
			throw new ValidationException(ABStrings.ABEX154);
		}

		// Because load Search Group is not exposed, it must be added manually !
		return children.Contains (child) ||
			this.GetChildSearch().Equals(child);
	}
	#endregion

	#region Protected Methods

	/// <summary>
	///		Gets all children.
	/// </summary>
	/// <returns>
	///		all children, including synthetic hidden ones, like load Search
	///		Group.
	/// </returns>
	protected override ICollection GetChildren()
	{
		// This is not as efficient as it could be, as a whole new array 
		// list is built. However, it would be difficult to return a read 
		// only view, because an aggregation of two private variables
		// into one array is needed.     
		System.Collections.ArrayList children =
			new System.Collections.ArrayList();

		children.AddRange(this.children);
		if (loadSearchGroup != null)
			children.Add(loadSearchGroup);
		return children;
	}

	/// <summary>
	///	 	Removes the specific child from this Search Group.
	/// </summary>
	/// <param name="child">
	///		Child to be removed.
	/// </param>
	/// <returns>
	///		The index of the removed Search relative to this
	///		Search Group before it was removed.
	/// </returns>
	protected override int RemoveChild(FileSystemNode child)
	{
		if (!(child is SearchQuery))
		{
			throw new ValidationException(ABStrings.ABEX154);
		}

		AnnotatedDocument parentFile = Parent() as AnnotatedDocument;

		if (parentFile == null)
			throw new ValidationException(ABStrings.ABEX156);

		return RemoveSearch(parentFile, (SearchQuery) child, child.UID == loadSearchGroup.UID);
	}

	/// <summary>
	///	 	Inserts the specified child at the specified index in this
	///		container, resizing as needed.
	/// </summary>
	/// <param name="child">
	///		Object to be inserted.
	/// </param>
	/// <param name="index">
	///		Index of insertion.
	/// </param>
	protected override void InsertChild(FileSystemNode child, int index)
	{
		if (!(child is SearchQuery))
		{
			throw new ValidationException(ABStrings.ABEX154);
		}

		AnnotatedDocument parentFile = Parent() as AnnotatedDocument;

		if (parentFile == null)
			throw new ValidationException(ABStrings.ABEX156);

		InsertSearchAt(parentFile, (SearchQuery) child, index, child.UID == loadSearchGroup.UID);
	}

	/// <summary>
	///		Called when the supplied list of children has been imported, and
	///		events now need to be fired on behalf of them.
	/// </summary>
	/// <param name="newChildren">
	///		Children added during import operation.
	///  </param>
	protected override void FireImportedChildrenAddedEvents(IList newChildren)
	{
		// No null values are permitted in the list
		ValidationException.RequireNonNull(new object[] { newChildren });

		ValidationException.RequireElementsOfType(newChildren, typeof (SearchQuery));

		if (newChildren.Count > 1)
		{
			throw new ValidationException(ABStrings.ABEX161);
		}

		// If there are no listeners to this node then there is no point in
		// firing any events.
		if (changedHandler != null)
		{
			foreach (SearchQuery search in newChildren)
			{
				int index = children.IndexOf(search);

				if (index < 0)
				{
					throw new ValidationException(ABStrings.ABEX162);
				}

				AnnotatedDocument parentFile = Parent() as AnnotatedDocument;
				if (parentFile == null)
				{
					throw new ValidationException(ABStrings.ABEX156);
				}

				changedHandler(parentFile,
					new SearchChangedEventArgs(SearchChangedEventArgs.SearchAction.SEARCH_ADDED, search, index, false));
			}
		}
	}
	#endregion

	#region Private Members

	/// <summary>
	///		 Creates a new Search relative to this Search Group.
	/// </summary>
	/// <param name="path">
	///		Relative or full file name of the Search. 
	///		This needs not actually be a valid file name.
	///	</param>
	/// <returns>
	///		The new Search object.
	/// </returns>
	private SearchQuery CreateChild(System.String path)
	{
		SearchQuery child = new SearchQuery(this.UID,
			AwareEnvironment.GetUniqueName(GetChildNames(), FullPath(), path),
			this.GetSearchSettings());

		return child;
	}

	/// <summary>
	///		Adds the given Search to this Search Group.
	/// </summary>
	/// <param name="search">
	///		Search to add.
	/// </param>
	/// <returns>
	///		The index at which the Search was added.
	/// </returns>
	private int AddSearch(SearchQuery search, AnnotatedDocument AwareHandler, bool QuickSearch)
	{
		int indexOfInsertion = children.Add(search);
		
		// Send AwareHandler a Search added event
		if (this.changedHandler != null)
			this.changedHandler(AwareHandler, 
				new SearchChangedEventArgs(SearchChangedEventArgs.SearchAction.SEARCH_ADDED, search, indexOfInsertion, QuickSearch));

		return indexOfInsertion;
	}

	/// <summary>
	///		Creates a new Search and adds it to this Search Group.
	/// </summary>
	/// <returns>
	///		The new child Search.
	/// </returns>
	private SearchQuery CreateSearch(AnnotatedDocument AwareHandler)
	{
		SearchQuery search = CreateChild(StringDecoder.Decode("\t?;(92"));
		
		AddSearch(search, AwareHandler, false);

		return search;
	}

	/// <summary>
	///	 Inserts the Search in the domain of the parent Search Group.
	/// </summary>
	/// <param name="search">
	///		Entity to insert
	/// </param>
	/// <param name="index">
	///		Location to insert at.
	/// </param>
	private void InsertSearchAt(AnnotatedDocument AwareHandler, SearchQuery search, int index, bool QuickSearch)
	{
		ValidationException.RequireNonNull(new object[] { search });

		if (index == -1)
			throw new ValidationException(ABStrings.ABEX142 + index); 

		children.Insert(index, search);
		if (changedHandler != null)
			changedHandler(AwareHandler, new SearchChangedEventArgs(SearchChangedEventArgs.SearchAction.SEARCH_ADDED, search, index, QuickSearch));
	}

	/// <summary>
	///	 Takes the Search out of the domain of the parent Search Group, leaving
	///	 it free for subsequent addition to the Searches container without
	///	 losing its former settings.
	/// </summary>
	/// <param name="index">
	///	 	Location of the entity to remove from the collection
	/// </param>
	/// <param name="QuickSearch">Used to distinguish between Quick Search events
	/// and normal Search events</param>
	/// <returns>
	///	 	The Search that was extracted.
	/// </returns>
	private SearchQuery DetachSearchAt(AnnotatedDocument AwareHandler, int index, bool QuickSearch)
	{
		// Cache the searches for notification after it has been removed
		SearchQuery search = (SearchQuery) children[index];
		
		children.RemoveAt(index);
		
		// Send a Search removed event
		if (this.changedHandler != null)
			this.changedHandler(AwareHandler, 
				new SearchChangedEventArgs(SearchChangedEventArgs.SearchAction.SEARCH_REMOVED, search, index, QuickSearch));

		return search;
	}

	/// <summary>
	///		Removes a Search from this Search Group.
	/// </summary>
	/// <param name="search">
	///		Search to remove.
	/// </param>
	/// <param name="QuickSearch">Used to differentiate between Quick Searches
	/// and normal Searches</param>
	/// <returns>
	///		The index of the removed Search relative to this Search Group
	///		before it was removed.
	/// </returns>
	/// <exception cref="ValidationException">
	///		Thrown if the search is null or not contained in this Search Group.
	///	</exception>
	private int RemoveSearch(AnnotatedDocument AwareHandler, SearchQuery search, bool QuickSearch)
	{
		ValidationException.RequireNonNull(new object[] { search });

		// List.IndexOf is expected to return -1 if the object isn't found,
		// otherwise IndexOf should return 0 <= index < length.
		int indexOfRemoval = children.IndexOf(search);

		if (indexOfRemoval == -1)
		{
			throw new ValidationException(ABStrings.ABEX142 + search.GetLabel() + ABStrings.ABEX163);
		}
		else
		{
			DetachSearchAt(AwareHandler, indexOfRemoval, QuickSearch);
		}

		return indexOfRemoval;
	}

	/// <summary>
	///		Gets the Search at the given index.
	/// </summary>
	/// <param name="index">
	///		And index into this container.
	/// </param>
	/// <exception cref="ValidationException">
	///		if the index is outside the bounds of array contained by this
	///		Search Group.
	/// </exception>
	/// <returns>
	///		A Search contained by this Search Group.
	/// </returns>
	public SearchQuery GetChildAt(int index)
	{
		if ( index < 0 || index >= this.Count )
		{
			throw new ValidationException(ABStrings.ABEX142 + index);
		}
		return (SearchQuery) (children[index]);
	}

	/// <summary>
	/// 	Returns the load Search normally hidden.
	/// </summary>
	/// <returns>
	///		The load Search only.
	/// </returns>
	public SearchQuery GetChildSearch()
	{
		// loadSearchGroup serves as a kind of private child who is not
		// publicly exposed.
		return loadSearchGroup;
	}

	public SearchSettings GetSearchSettings()
	{
		return settings;
	}

	public void SetSearchSettings(SearchSettings value)
	{
		settings = value;
		loadSearchGroup.SearchSettings = new SearchSettings(settings);
	}

	#endregion

	#region Events
	/// <summary>
	/// 	Delegate to provide a handler that accepts messages from
	///		any add/remove/launch type operation on the child Searches.
	///		<seealso cref="SearchChangedEventArgs"/>
	/// </summary>
	public delegate void SearchChangedHandler(AnnotatedDocument sender, 
		SearchChangedEventArgs args);

	// "thread-safe" add/remove operations
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddChangedHandler( SearchChangedHandler value )
	{
		changedHandler += value;
	}

	// "thread-safe" add/remove operations
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveChangedHandler( SearchChangedHandler value )
	{
		changedHandler -= value;
	}
	#endregion

	#region Events - Commands

	/// <summary>
	///		Event object describes the details of any add/remove/launch type
	///		operation on a Search Group.
	/// </summary>
	public partial class SearchChangedEventArgs : System.EventArgs
	{
		public SearchChangedEventArgs(SearchAction action, SearchQuery search, int index, bool isQuickSearch)
		{
			this.action = action;
			this.search = search;
			this.index = index;
			this.isQuickSearch = isQuickSearch;
		}
		public SearchQuery Search
		{
			get
			{
				return search;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		public SearchAction SearchEvent
		{
			get
			{
				return action;
			}
		}

		public bool IsQuickSearch
		{
			get
			{
				return isQuickSearch;
			}
		}

		private SearchQuery search;
		
		private int index;
		
		/// <summary>
		///		Indicates whether Search being launched is a quick Search or not.
		/// </summary>
		private bool isQuickSearch;
	}

	/// <summary>
	///		Command to add a Search to the Searches container of this
	///		model object.
	/// </summary>
	[Serializable()]
	public class AddSearchCommand : UndoableCommand
	{
		/// <summary>
		///		Constructor for add Search command.
		/// </summary>
		/// <param name="receiver">
		///		Object sent the command.
		/// </param>
		/// <param name="sender">
		///		Object raising the command
		/// </param>
		public AddSearchCommand(SearchGroup receiver, AnnotatedDocument sender, UndoableCommand.LogBlock logInfo) 
			: base(logInfo)
		{
			System.Object[] args = new System.Object[2];
			args [0] = receiver;
			args [1] = sender;

			ValidationException.RequireNonNull(args);

			m_newSearch = null;
			m_basicRoot = receiver;
			m_parentFile = sender;
			m_index = -1;
			m_previousState = null;
			m_logInfo = null;
		}

		/// <summary>
		///		Hook to perform and work for unique commands.
		/// </summary>
		protected override void InternalExecute()
		{
			m_newSearch = m_basicRoot.CreateSearch(m_parentFile);
			m_logInfo = m_newSearch.GetLabel();
			m_index = m_basicRoot.children.IndexOf(m_newSearch);
		}

		/// <summary>
		///		Hook to perform and work for unique commands.
		/// </summary>
		protected override void InternalUndo()
		{
			FileSystemNode.MoveNodeCommand tempCommandState = m_previousState;
			m_basicRoot.RemoveSearch(m_parentFile, m_newSearch, false);
			
			try
			{
				m_previousState = new FileSystemNode.MoveNodeCommand(m_newSearch, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\t?;(92?)"), false), Log());
				m_previousState.Execute();
			}
			catch (Exception ex)
			{
				// Put everything back the way the way it was so that undo can
				// be invoked to rectify any mistakes made executing redo.
				m_basicRoot.InsertSearchAt(m_parentFile, m_newSearch, m_index, false);
				m_previousState = tempCommandState;

				throw new CategorizedException(ex.Message);
			}
		}

		/// <summary>
		///		Hook to perform and work for unique commands.
		/// </summary>
		protected override void InternalRedo()
		{
			m_previousState.Undo();

			try
			{
				m_basicRoot.InsertSearchAt(m_parentFile, m_newSearch, m_index, false);
			}
			catch (Exception ex)
			{
				// Put things back the way they were
				m_previousState = new FileSystemNode.MoveNodeCommand(m_newSearch, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\t?;(92?)"), false), Log());
				m_previousState.Execute();

				throw new CategorizedException(ex.Message);
			}
		}

		/// <summary>
		///		Gets a description of this command, including action and
		///		entities being acted upon, for the purposes of debug logging.
		/// </summary>
		/// <returns>
		///		Description of this command.
		/// </returns>
		protected override System.String GetLoggingInfo()
		{
			System.String searchName = m_logInfo == null
				? StringDecoder.Decode("/44;7?>") : m_logInfo;

			return ABStrings.ABEX159
				+ searchName;
		}

		// ...............................................

		/// <summary>
		///		Object that is operated on by this command.
		/// </summary>
		private SearchGroup m_basicRoot;

		/// <summary>
		///		Document that is operated on by this command.
		/// </summary>
		private AnnotatedDocument m_parentFile;

		/// <summary>
		///		Newly created Search.
		/// </summary>
		private SearchQuery m_newSearch;

		/// <summary>
		///		Location of newly created Search.
		/// </summary>
		private int m_index;

		/// <summary>
		///		State of the object before performing redo.
		/// </summary>
		private FileSystemNode.MoveNodeCommand m_previousState;

		/// <summary>
		///		Information that is available after the command has been
		///		executed, which may not be available before.
		/// </summary>
		private System.String m_logInfo;
	}


	/// <summary>
	///		Command operating on the load Search of this model object.
	/// </summary>
	public class SearchNodeCommand : UndoableCommand
	{
		/// <summary>
		///		Constructor for the command.
		/// </summary>
		///<param name="receiver">
		///		Object sent the command.
		///	</param>
		public SearchNodeCommand(SearchGroup receiver, UndoableCommand.LogBlock logInfo)
			: base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver });

			m_basicRoot = receiver;
			m_parentFile = receiver.Parent() as AnnotatedDocument;

			if (m_parentFile == null)
				throw new ValidationException(ABStrings.ABEX141);

			m_removalIndex = -1;
			m_commands = new CompositeCommand(Log());
			m_previousState = null;
			m_searchToRemove = null;
		}

		/// <summary>
		///		A string which describes details for the purpose of logging.
		/// </summary>
		/// <returns>
		///		String describing action.
		/// </returns>
		protected override System.String GetLoggingInfo()
		{
			return System.String.Format(ABStrings.ABEX160, m_parentFile.GetLabel());
		}

		/// <summary>
		///		A chance to make sure the command is valid in the current state.
		/// </summary>
		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
			((DocumentItem) m_basicRoot.GetChildSearch()).Assure();
		}

		/// <summary>
		///		Runs the load Search.
		/// </summary>
		protected override void InternalExecute()
		{
			QueueSearchCommand();
			m_commands.Execute();
		}

		/// <summary>
		///		Hook to perform and work for unique commands.
		/// </summary>
		protected override void InternalUndo()
		{
			m_commands.Undo();
		}

		/// <summary>
		///		Hook to perform and work for unique commands.
		/// </summary>
		protected override void InternalRedo()
		{
			m_commands.Redo();
		}

		/// <summary>
		///		Adds a Search command for the load Search to the composite command.
		/// </summary>
		private void QueueSearchCommand()
		{
			System.String oldName = m_basicRoot.GetChildSearch().GetQueryText();

			if (oldName != System.String.Empty)
				m_commands.Add(new SearchQuery.SearchCommand(m_basicRoot.GetChildSearch(), true, m_commands.Log()));
			else
				m_commands.Add(new SearchQuery.SearchCommand(m_basicRoot.GetChildSearch(), false, m_commands.Log()));
		}

		// ...............................................

		/// <summary>
		///		Object that is operated on by this command.
		/// </summary>
		private SearchGroup m_basicRoot;

		/// <summary>
		///		Document that is operated on by this command.
		/// </summary>
		private AnnotatedDocument m_parentFile;

		/// <summary>
		///		Search which is to be removed and added again as the
		///		command's behaviour is redone & undone.
		/// </summary>
		private SearchQuery m_searchToRemove;

		/// <summary>
		///		Index from which Search was deleted.
		/// </summary>
		private int m_removalIndex;

		/// <summary>
		///		Commands performed on behalf of this command.
		/// </summary>
		private CompositeCommand m_commands;

		/// <summary>
		///		State of the object before redo was performed.
		/// </summary>
		private FileSystemNode.MoveNodeCommand m_previousState;
	}
	#endregion

	#region Variables

	/// <summary>
	///		Holder for hidden Search which is the load Search, and thus resides
	///		under the Search Group without being one of its listed Searches.
	/// </summary>
	private SearchQuery loadSearchGroup;

	private SearchSettings settings;

	private SearchChangedHandler changedHandler;
	
	#endregion
}
