using System;
using System.Collections;
using System.Runtime.CompilerServices;

/// <summary>
/// Executes the commands that change the data and keeps them, per undo context, so that
/// they can be undone and redone in turn.
/// </summary>
public class CommandHistory
{
	/// <summary>
	/// The context of commands recorded without one.
	/// </summary>
	public const ushort DefaultContext = 0;

	private class Entry
	{
		public UndoableCommand command;
		public string description;

		public Entry(UndoableCommand command, string description)
		{
			this.command = command;
			this.description = description;
		}
	}

	private static CommandHistory instance = new CommandHistory();

	private Hashtable undoStacks;
	private Hashtable redoStacks;

	private CommandHistory()
	{
		undoStacks = new Hashtable();
		redoStacks = new Hashtable();
	}

	public static CommandHistory Instance()
	{
		return instance;
	}

	public void Record(UndoableCommand command, string description)
	{
		Record(command, description, DefaultContext);
	}

	/// <summary>
	/// Executes the command and keeps it; a command that fails is not kept.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Record(UndoableCommand command, string description, ushort context)
	{
		ValidationException.RequireNonNull(new object[] { command });
		command.Execute();
		Stack(undoStacks, context).Add(new Entry(command, description));
		Stack(redoStacks, context).Clear();
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool CanUndo(ushort context)
	{
		return Stack(undoStacks, context).Count > 0;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool CanRedo(ushort context)
	{
		return Stack(redoStacks, context).Count > 0;
	}

	/// <summary>
	/// The description of the command that Undo would undo, or null.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public string UndoDescription(ushort context)
	{
		return Top(Stack(undoStacks, context));
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public string RedoDescription(ushort context)
	{
		return Top(Stack(redoStacks, context));
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Undo(ushort context)
	{
		Move(Stack(undoStacks, context), Stack(redoStacks, context), true);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Redo(ushort context)
	{
		Move(Stack(redoStacks, context), Stack(undoStacks, context), false);
	}

	/// <summary>
	/// Forgets every recorded command.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Clear()
	{
		undoStacks.Clear();
		redoStacks.Clear();
	}

	private static void Move(ArrayList from, ArrayList to, bool undo)
	{
		if (from.Count == 0)
		{
			throw new ValidationException("There is nothing to " + (undo ? "undo." : "redo."));
		}
		Entry entry = (Entry)from[from.Count - 1];
		if (undo)
		{
			entry.command.Undo();
		}
		else
		{
			entry.command.Redo();
		}
		from.RemoveAt(from.Count - 1);
		to.Add(entry);
	}

	private static string Top(ArrayList stack)
	{
		return (stack.Count == 0) ? null : ((Entry)stack[stack.Count - 1]).description;
	}

	private static ArrayList Stack(Hashtable stacks, ushort context)
	{
		ArrayList stack = (ArrayList)stacks[context];
		if (stack == null)
		{
			stack = new ArrayList();
			stacks[context] = stack;
		}
		return stack;
	}
}
