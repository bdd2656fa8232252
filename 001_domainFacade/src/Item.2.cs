using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

public partial class Item : IComparable, ISerializable
{
  public partial class ResultUpdateCommand : UndoableCommand
  {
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
