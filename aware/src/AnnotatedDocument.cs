using System;
using System.Collections;
using System.Runtime.Serialization;

/// <summary>
/// A document folder with an annotation, search settings and stored search results.
/// </summary>
[Serializable]
public partial class AnnotatedDocument : DocumentItem, IAnnotatable, ISearchSettingsHolder
{
	private SearchGroup settingsStore;
	private SearchResultsStore resultStore;
	private string annotation;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="parentUID">Must not equal 0</param>
	/// <param name="location">Must not be null, empty or whitespace</param>
	public AnnotatedDocument(ulong parentUID, string location) : base(parentUID)
	{
		try
		{
			CreateDirectory(location);
		}
		catch(CategorizedException ge)
		{
			// If exception occured and member was set, delete folder we were trying to create.
			RemoveDirectory();

			throw new CategorizedException(AWARE.Resources.ResourceFolderErrorCreate + AWARE.Resources.LogRef,
										ge);
		}

		resultStore = new SearchResultsStore(this);
		settingsStore = new SearchGroup(this);
		annotation = string.Empty;
	}

	#region Code for deserialising (ISerializable impl) ---------------------
	/// <summary>
	/// Special constructor for deserialising.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected AnnotatedDocument(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		settingsStore = (SearchGroup) info.GetValue(
			StringDecoder.Decode("\n(50?9.\u0005)?;(92?)"), typeof(SearchGroup));
		resultStore = (SearchResultsStore) info.GetValue(
			StringDecoder.Decode("\n(50?9.\u0005(?)5/(9?)"), typeof(SearchResultsStore));
		annotation = info.GetString(StringDecoder.Decode("\n(50?9.\u0005;445.;.354"));
	}

	/// <summary>
	/// For serialisation.
	/// </summary>
	/// <param name="info">Serialisation info object to load.</param>
	/// <param name="context">Streaming context.</param>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\n(50?9.\u0005)?;(92?)"), settingsStore);
		info.AddValue(StringDecoder.Decode("\n(50?9.\u0005(?)5/(9?)"), resultStore);
		info.AddValue(StringDecoder.Decode("\n(50?9.\u0005;445.;.354"), annotation);
	}

	#endregion

	/// <summary>
	/// Adds the current default source to the search settings when none is set.
	/// </summary>
	public void EnsureDefaultSettings()
	{
		SearchSettings settings = SearchSettings;
		if (settings.GetSources().Count == 0 && SearchManager.Instance.DefaultStreamName != null)
		{
			settings.SetSources(new ArrayList(new object[] { SearchManager.Instance.DefaultStreamName }));
			SearchSettings = settings;
		}
	}

	/// <summary>
	/// Gets all of the children of this node.
	/// </summary>
	/// <returns>
	///  A random-access collection containing all of the children of
	///  this node.
	/// </returns>
	protected override ICollection GetChildren()
	{
		ArrayList serializableChildren = new ArrayList();

		if (resultStore != null)
		{
			serializableChildren.Add(resultStore);
		}

		if (settingsStore != null)
		{
			serializableChildren.Add(settingsStore);
		}

		return serializableChildren;
	}

	/// <summary>
	/// Removes the child.
	/// </summary>
	/// <param name="child">The child.</param>
	/// <returns></returns>
	protected override int RemoveChild(FileSystemNode child)
	{
		throw new ValidationException(AWARE.Resources.ResourceFolderCannotRemoveChild);
	}

	/// <summary>
	///  Inserts a child. 
	/// </summary>
	/// <param name="child">The child to be inserted.</param>
	/// <param name="index">The position in the node's collection of children
	///  into which to insert the child.</param>
	protected override void InsertChild(FileSystemNode child, int index)
	{		
		throw new ValidationException(AWARE.Resources.ResourceFolderCannotInsertChild);
	}

	/// <summary>
	/// Gets the search group.
	/// </summary>
	public SearchGroup GetSearchGroup()
	{
		return settingsStore;
	}

	/// <summary>
	/// Gets the stored search results.
	/// </summary>
	public SearchResultsStore GetResultStore()
	{
		return resultStore;
	}

	/// <summary>
	/// Gets or sets the annotation.
	/// </summary>
	public string Annotation
	{
		get { return annotation; }
		set { annotation = value; }
	}

	/// <summary>
	/// Gets or sets the search settings. Changes are logged.
	/// </summary>
	public SearchSettings SearchSettings
	{
		get { return settingsStore.GetSearchSettings(); }
		set
		{
			ValidationException.RequireNonNull(new object[] { value });
			string changes = settingsStore.GetSearchSettings().DiffSettings(value);
			settingsStore.SetSearchSettings(value);

			if (changes != null)
			{
				changes = StringDecoder.Decode("") + GetLabel() + StringDecoder.Decode("`z") + changes;
				TraceLogger.GetInstance().LogInfo(changes);
			}
		}
	}
}
