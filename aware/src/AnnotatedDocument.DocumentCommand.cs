/*
 * Wraps an AnnotatedDocument in an undoable command. Executing and validating both call the
 * document's Assure. Undo moves the document's node to a unique temporary path through a
 * FileSystemNode.MoveNodeCommand, and redo undoes that move.
 */
using System;
using com.renbeNor.aware.domain;

public partial class AnnotatedDocument : DocumentItem, IAnnotatable, ISearchSettingsHolder
{
  public partial class DocumentCommand : UndoableCommand
  {
    private AnnotatedDocument project;
    private FileSystemNode.MoveNodeCommand moveCommand;

    public DocumentCommand( AnnotatedDocument receiver, UndoableCommand.LogBlock logInfo )
    : base( logInfo )
    {
      ValidationException.RequireNonNull(new object[] {receiver});
      project=receiver;
    }

    protected override void InternalExecute()
    {
      project.Assure();
    }

    protected override void InternalUndo()
    {
      // The move command is created only at undo time, and InternalRedo relies on it.
      moveCommand=new FileSystemNode.MoveNodeCommand( project, AwareEnvironment.GetUniqueTempFilePath( StringDecoder.Decode(""), false ), this.Log() );
      moveCommand.Execute();
    }

    protected override string GetLoggingInfo()
    {
      return project.GetLabel();
    }

    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
      project.Assure();
    }

    protected override void InternalRedo()
    {
      moveCommand.Undo();
    }
  }
}
