using System;
using System.Collections;

/// <summary>
/// Runs a group of commands as one: in order on execute and redo, in reverse order on undo.
/// </summary>
public class CompositeCommand : UndoableCommand
{
	private ArrayList commands;
	private string description;

	public CompositeCommand(UndoableCommand.LogBlock logInfo)
		: this(null, logInfo)
	{
	}

	public CompositeCommand(string description, UndoableCommand.LogBlock logInfo)
		: base(logInfo)
	{
		this.commands = new ArrayList();
		this.description = description;
	}

	public void Add(UndoableCommand command)
	{
		ValidationException.RequireNonNull(new object[] { command });
		commands.Add(command);
	}

	/// <summary>
	/// Validates every command of the group in its present state.
	/// </summary>
	public void ValidateAll()
	{
		foreach (UndoableCommand command in commands)
		{
			command.ValidateState();
		}
	}

	protected override void InternalExecute()
	{
		int done = 0;
		try
		{
			for (; done < commands.Count; done++)
			{
				((UndoableCommand)commands[done]).Execute();
			}
		}
		catch
		{
			// a failed group leaves nothing half done
			while (--done >= 0)
			{
				((UndoableCommand)commands[done]).Undo();
			}
			throw;
		}
	}

	protected override void InternalUndo()
	{
		for (int i = commands.Count - 1; i >= 0; i--)
		{
			((UndoableCommand)commands[i]).Undo();
		}
	}

	protected override void InternalRedo()
	{
		foreach (UndoableCommand command in commands)
		{
			command.Redo();
		}
	}

	protected override string GetLoggingInfo()
	{
		return (description == null) ? String.Empty : description;
	}
}
