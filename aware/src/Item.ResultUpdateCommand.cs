using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

public partial class Item : IComparable, ISerializable
{
  public partial class ResultUpdateCommand : UndoableCommand
  {
    private UndoableCommand xt;
    private string a;

    /// <summary>
    /// Moves the rating of a result of the item into its primary (side 0) or secondary tally.
    /// </summary>
    public ResultUpdateCommand( Item item, int side, Document2.RatingLevel oldRating, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo )
    : base( logInfo )
    {
      object [] objs={item};
      ValidationException.RequireNonNull(objs);
      this.a=item.ToString();
      SlidingSumWindow tally=( 0 == side ) ? item.primaryTally : item.secondaryTally;
      int oldValue=TallyValue( oldRating );
      int newValue=TallyValue( newRating );
      if ( oldValue == newValue )
        xt=null;
      else if ( 0 == oldValue )
        xt=new SlidingSumWindow.WindowFillCommand( tally, 1, newValue, logInfo );
      else if ( 0 == newValue )
        xt=new SlidingSumWindow.WindowShiftCommand( tally, logInfo );
      else
        xt=new SlidingSumWindow.WindowSwapCommand( tally, logInfo );
    }

    private static int TallyValue( Document2.RatingLevel rating )
    {
      if ( Document2.RatingLevel.Positive == rating )
        return 1;
      if ( Document2.RatingLevel.Negative == rating )
        return -1;
      return 0;
    }

    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
      // Do nothing.
    }

    protected override void InternalExecute()
    {
      if ( null != xt )
        xt.Execute();
    }

    protected override void InternalUndo()
    {
      if ( null != xt )
        xt.Undo();
    }

    protected override void InternalRedo()
    {
      if ( null != xt )
        xt.Redo();
    }

    protected override string GetLoggingInfo()
    {
      return StringDecoder.Decode("") + this.a + StringDecoder.Decode("}t");
    }
  }
}
