/*
 * A Document2 made from a search result. It keeps the queries that found the result, the engine's
 * snippet and a flag marking it as a search result. These fields are saved and restored through
 * ISerializable under fixed keys. Three undoable commands edit them: ResourceRatingCommand changes
 * the document's rating and, through each query, the tallies of that query's items;
 * SearchResultFlagField sets the flag; SummaryField sets the snippet to null.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

public partial class ResourceDocument : Document2 {
  private ArrayList queries;
  private string snippet;
  private bool searchResult;

  /// <summary>
  /// A document made from a search result.
  /// </summary>
  public ResourceDocument(DocumentFolder folder, ResultGroup result)
  : base(folder, result.GetResult().Location, result.GetEngineName(), RatingLevel.Unrated) {
    // Copies the queries into a new list, so later changes to the result's collection don't reach
    // the document.
    queries=new ArrayList(result.GetQueries());
    snippet=result.GetResult().Snippet;
    searchResult=true;
  }

  protected ResourceDocument(SerializationInfo info, StreamingContext context) : base(info, context) {
    // These keys must match the ones written in GetObjectData, because a missing key makes
    // SerializationInfo throw SerializationException.
    queries=(ArrayList)info.GetValue("ResourceDocument_queries", typeof(ArrayList));
    snippet=info.GetString("ResourceDocument_snippet");
    searchResult=info.GetBoolean("ResourceDocument_searchResult");
  }

  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
    info.AddValue("ResourceDocument_queries", queries);
    info.AddValue("ResourceDocument_snippet", snippet);
    info.AddValue("ResourceDocument_searchResult", searchResult);
  }

  public override bool IsSearchResult {
    get {
      return searchResult;
    }
  }

  /// <summary>
  /// The text the engine showed for the result.
  /// </summary>
  public string GetSnippet() {
    return snippet;
  }

  /// <summary>
  /// How many queries found the result.
  /// </summary>
  public int GetRank() {
    // The rank is the number of queries, so a result that three queries found ranks 3.
    return queries.Count;
  }

  public IList GetQueries() {
    // Returns a read-only wrapper over the live list: callers can't change it, but they see
    // changes the document makes.
    return ArrayList.ReadOnly(queries);
  }

  /// <summary>
  /// The queries that found the result.
  /// </summary>
  public string GetItemsText() {
    StringBuilder text=new StringBuilder();
    foreach(AnchoredQuery query in queries) {
      // The separator goes before every query but the first, so queries a and b give "a; b".
      if(text.Length > 0) text.Append("; ");
      text.Append(query.ToString());
    }
    return text.ToString();
  }

  public partial class ResourceRatingCommand {
    private CompositeCommand queryRatings;

    protected override void InternalExecute() {
      // The document's Rating is read before base.InternalExecute is called, so each query command
      // gets the rating the document had at that moment. Every execute adds a fresh set of
      // commands to the composite.
      foreach(AnchoredQuery query in GetResourceDocument().queries) {
        queryRatings.Add(new AnchoredQuery.RatingChangeCommand(query, GetResourceDocument().Rating, (RatingLevel)newValue, queryRatings.Log()));
      }
      base.InternalExecute();
      queryRatings.Execute();
    }

    protected override void InternalUndo() {
      // Undo and redo run the document's own field edit first and then the query composite, in the
      // same order as execute.
      base.InternalUndo();
      queryRatings.Undo();
    }

    protected override void InternalRedo() {
      base.InternalRedo();
      queryRatings.Redo();
    }
  }

  /// <summary>
  /// An undoable edit of whether the document is still a search result.
  /// </summary>
  public class SearchResultFlagField : IdentifiedObject.FieldEditCommand {
    public SearchResultFlagField(ResourceDocument receiver, bool searchResult, UndoableCommand.LogBlock logInfo) : base(receiver, searchResult, logInfo) {
    }

    protected override object FieldValue {
      get {
        return ((ResourceDocument)target).searchResult;
      }
      set {
        ((ResourceDocument)target).searchResult=(bool)value;
      }
    }

    protected override string FieldDisplayName {
      get {
        return "search result";
      }
    }
  }

  /// <summary>
  /// An undoable removal of the text the engine showed for the result.
  /// </summary>
  public class SummaryField : IdentifiedObject.FieldEditCommand {
    /// <summary>
    /// Passes null as the new value, so executing clears the snippet.
    /// </summary>
    public SummaryField(ResourceDocument receiver, UndoableCommand.LogBlock logInfo) : base(receiver, null, logInfo) {
    }

    protected override object FieldValue {
      get {
        return ((ResourceDocument)target).snippet;
      }
      set {
        ((ResourceDocument)target).snippet=(string)value;
      }
    }

    protected override string FieldDisplayName {
      get {
        return "summary";
      }
    }
  }
}
