using System;

public partial class AnnotatedDocument : DocumentItem, IAnnotatable, ISearchSettingsHolder
{
  public partial class DocumentCommand : UndoableCommand
  {
    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
      ((DocumentItem)ais).GetResultStore();
    }

    protected override void InternalRedo()
    {
      aiw.Undo();
    }
  }
}
