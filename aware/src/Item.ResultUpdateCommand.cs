/*
 * Updates one of an item's two SlidingSumWindow tallies, as an undoable command, when a result's
 * rating changes. The constructor maps both ratings to tally values: 1 for positive, -1 for
 * negative and 0 otherwise. It then picks a window command: none when the values match, a fill
 * when moving from 0, a shift when moving to 0, and a swap when the sign flips. Execute, undo and
 * redo forward to that command when there is one.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

public partial class Item : IComparable, ISerializable
{
  public partial class ResultUpdateCommand : UndoableCommand
  {
    private UndoableCommand tallyCommand;
    private string itemName;

    /// <summary>
    /// Moves the rating of a result of the item into its primary (side 0) or secondary tally.
    /// </summary>
    public ResultUpdateCommand( Item item, int side, Document2.RatingLevel oldRating, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo )
    : base( logInfo )
    {
      ValidationException.RequireNonNull(new object[] { item });
      this.itemName=item.ToString();
      // Any side other than 0 selects the secondary tally.
      SlidingSumWindow tally=( 0 == side ) ? item.primaryTally : item.secondaryTally;
      int oldValue=TallyValue( oldRating );
      int newValue=TallyValue( newRating );
      // For example, Unrated to Positive goes from 0 to 1, which gives a fill with value 1.
      // Positive to Negative goes from 1 to -1, which gives a swap. Ignored to Unrated goes from 0
      // to 0, which gives no command.
      if ( oldValue == newValue )
        tallyCommand=null;
      else if ( 0 == oldValue )
        tallyCommand=new SlidingSumWindow.WindowFillCommand( tally, 1, newValue, logInfo );
      else if ( 0 == newValue )
        tallyCommand=new SlidingSumWindow.WindowShiftCommand( tally, logInfo );
      else
        tallyCommand=new SlidingSumWindow.WindowSwapCommand( tally, logInfo );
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
      if ( null != tallyCommand )
        tallyCommand.Execute();
    }

    protected override void InternalUndo()
    {
      if ( null != tallyCommand )
        tallyCommand.Undo();
    }

    protected override void InternalRedo()
    {
      if ( null != tallyCommand )
        tallyCommand.Redo();
    }

    protected override string GetLoggingInfo()
    {
      return StringDecoder.Decode("") + this.itemName + StringDecoder.Decode("}t");
    }
  }
}
