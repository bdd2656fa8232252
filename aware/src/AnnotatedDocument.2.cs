using System;
using com.renbeNor.aware.domain;

public partial class AnnotatedDocument : DocumentItem, IAnnotatable, ISearchSettingsHolder
{
  public partial class DocumentCommand : UndoableCommand
  {
    private AnnotatedDocument ais;
    private FileSystemNode.MoveNodeCommand aiw;

    public DocumentCommand( AnnotatedDocument receiver, UndoableCommand.LogBlock logInfo )
    : base( logInfo )
    {
      object [] objs={receiver};
      ValidationException.RequireNonNull(objs);
      ais=receiver;
    }

    protected override void InternalExecute()
    {
      ais.Assure();
    }

    protected override void InternalUndo()
    {
      aiw=new FileSystemNode.MoveNodeCommand( ais, AwareEnvironment.GetUniqueTempFilePath( StringDecoder.Decode(""), false ), this.Log() );
      aiw.Execute();
    }

    protected override string GetLoggingInfo()
    {
      return ais.GetLabel();
    }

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
