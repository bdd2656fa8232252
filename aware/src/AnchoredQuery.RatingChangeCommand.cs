/*
 * Applies a change in a document's rating to every item of an anchored query as one undoable unit.
 * When RatingChangeCommand executes, it builds a composite of Item.ResultUpdateCommand objects,
 * using side 0 for the query's left items and side 1 for its extra items, and each one moves an
 * item tally from the old rating to the new one. Undo and redo replay that composite. The
 * ValueKind enum and the TypedValue struct pair a value with its kind.
 */
using System;
using System.Runtime.Serialization;

public partial class AnchoredQuery : ISerializable
{
  /// <summary>
  /// The kind of a typed value.
  /// </summary>
  public enum ValueKind
  {
    Text,
    Number
  }

  private partial struct TypedValue
  {
    private AnchoredQuery.ValueKind type;
    private object value;

    public TypedValue(AnchoredQuery.ValueKind type, object val)
    {
      this.type = type;
      value = val;
    }
  }

  public partial class RatingChangeCommand : UndoableCommand
  {
    private AnchoredQuery query;
    private Document2.RatingLevel oldRating;
    private Document2.RatingLevel newRating;
    private CompositeCommand commands;

    public RatingChangeCommand(AnchoredQuery anchoredQuery, Document2.RatingLevel oldRating, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo)
    : base( logInfo )
    {
      ValidationException.RequireNonNull(new object[] {anchoredQuery});
      this.query=anchoredQuery;
      this.oldRating=oldRating;
      this.newRating=newRating;
    }

    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
    }

    protected override void InternalExecute()
    {
      // The composite is created here on each execute, so undo and redo depend on an execute
      // having run first.
      commands=new CompositeCommand( StringDecoder.Decode(""), this.Log() );
      foreach( Item item in this.query.LeftItems() )
      {
        commands.Add( new Item.ResultUpdateCommand( item, 0, oldRating, this.newRating, commands.Log() ) );
      }
      foreach( Item item in this.query.ExtraItems() )
      {
        commands.Add( new Item.ResultUpdateCommand( item, 1, oldRating, this.newRating, commands.Log() ) );
      }
      commands.Execute();
    }

    protected override void InternalUndo()
    {
      // Undo and redo reuse the same composite, so they act on exactly the item commands that the
      // execute built.
      commands.Undo();
    }

    protected override void InternalRedo()
    {
      commands.Redo();
    }

    protected override string GetLoggingInfo()
    {
      return StringDecoder.Decode("") + this.query.ToString() + StringDecoder.Decode("}t");
    }
  }
}
