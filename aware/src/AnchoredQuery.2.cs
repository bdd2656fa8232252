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
    private AnchoredQuery.ValueKind a;
    private object pj;

    public TypedValue(AnchoredQuery.ValueKind type, object val)
    {
      this.a = type;
      pj = val;
    }
  }

  public partial class RatingChangeCommand : UndoableCommand
  {
    private AnchoredQuery a;
    private Document2.RatingLevel qd;
    private Document2.RatingLevel b;
    private CompositeCommand qc;

    public RatingChangeCommand(AnchoredQuery anchoredQuery, Document2.RatingLevel oldRating, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo)
    : base( logInfo )
    {
      object [] objs={anchoredQuery};
      ValidationException.RequireNonNull(objs);
      this.a=anchoredQuery;
      qd=oldRating;
      this.b=newRating;
    }

    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
    }

    protected override void InternalExecute()
    {
      qc=new CompositeCommand( StringDecoder.Decode(""), this.Log() );
      foreach( Item item in this.a.LeftItems() )
      {
        qc.Add( new Item.ResultUpdateCommand( item, 0, qd, this.b, qc.Log() ) );
      }
      foreach( Item item in this.a.ExtraItems() )
      {
        qc.Add( new Item.ResultUpdateCommand( item, 1, qd, this.b, qc.Log() ) );
      }
      qc.Execute();
    }

    protected override void InternalUndo()
    {
      qc.Undo();
    }

    protected override void InternalRedo()
    {
      qc.Redo();
    }

    protected override string GetLoggingInfo()
    {
      return StringDecoder.Decode("") + this.a.ToString() + StringDecoder.Decode("}t");
    }
  }
}
