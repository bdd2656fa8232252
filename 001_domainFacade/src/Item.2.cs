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
        xt.caa();
    }

    protected override void InternalUndo()
    {
      if ( null != xt )
        xt.b();
    }

    protected override void InternalRedo()
    {
      if ( null != xt )
        xt.c();
    }

    protected override string GetLoggingInfo()
    {
      return StringDecoder.Decode("") + this.a + StringDecoder.Decode("}t");
    }
  }
}
