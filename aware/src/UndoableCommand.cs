using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Soap;

/// <summary>
/// Executes or undoes or redoes a given command.
/// </summary>
abstract public partial class UndoableCommand
{
	/// <summary>
	/// The information needed to log a command.
	///</summary>
	public class LogBlock
	{
		private System.Collections.ArrayList sentences;
		private int indent;

		public LogBlock(int indent)
		{
			this.sentences = new System.Collections.ArrayList();
			this.indent = indent;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Add(System.Object pair, bool order)
		{
			if (!(pair is System.String || pair is LogBlock))
			{
				throw new ValidationException("Only Strings or PairedLogInfos can be passed in.");
			}
			if (order)
			{
				this.sentences.Add(pair);
			}
			else
			{
				this.sentences.Insert(0, pair);
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public LogBlock AddGroup()
		{
			LogBlock retVal = new LogBlock(this.ChildIndent());
			this.Add(retVal, true);
			
			return retVal;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Flush()
		{
			foreach (Object theObj in sentences)
			{
				if (theObj is System.String)
				{
					TraceLogger.GetInstance().LogVerbose((String)theObj, this.indent);
				}
				else
				{
					((LogBlock)theObj).Flush();
				}
			}

			WriteInformationToLogRec();
		}
		// Recursively clears this block and its nested blocks.
		private void WriteInformationToLogRec()
		{
			foreach (Object theObj in sentences)
			{
				if (theObj is LogBlock)
				{
					((LogBlock)theObj).WriteInformationToLogRec();
				}
			}
			sentences.Clear();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Indent()
		{
			return this.indent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int ChildIndent()
		{
			return this.Indent() + 3;
		}
	}

	/// <summary>
	/// Where a command stands: never run, executed, undone or redone.
	/// </summary>
	public enum CommandState
	{
		Normal,
		Executed,
		Undone,
		Redone
	}

	private LogBlock logInfo;
	private LogBlock parentInfo;
	private CommandState commandState;

	/// <summary>
	/// Throws when the command cannot run from the given state.
	/// </summary>
	protected virtual void Validate(CommandState cmdState)
	{
	}

	internal void ValidateState()
	{
		Validate(commandState);
	}

	public void Execute()
	{
		ValidateState();
		InternalExecute();
		commandState = CommandState.Executed;
		LogWithoutPairing(GetLoggingInfo());
	}

	public void Undo()
	{
		ValidateState();
		InternalUndo();
		commandState = CommandState.Undone;
	}

	public void Redo()
	{
		ValidateState();
		InternalRedo();
		commandState = CommandState.Redone;
	}

	
	/// <summary>
	/// Executes the command.
	///</summary>
	protected abstract void InternalExecute();
	/// <summary>
	/// Restores data to what it was before Execute was called. 
	///</summary>
	protected abstract void InternalUndo();
	/// <summary>
	/// Restores data to what it was before Undo was called.
	/// </summary>
	protected abstract void InternalRedo();

	protected abstract String GetLoggingInfo();

	public UndoableCommand(LogBlock parentInfo)
	{
		this.commandState = CommandState.Normal;
		this.parentInfo = parentInfo;
		int parentIndent = (this.parentInfo == null) ? 0 : this.parentInfo.ChildIndent();
		
		this.logInfo = new LogBlock(parentIndent);
	}

	private void LogWithoutPairing(String info)
	{
		info = info.Trim();
		if (this.parentInfo == null)
		{
			TraceLogger.GetInstance().LogInfo(info);
			this.logInfo.Flush();
		}
		else
		{
			this.logInfo.Add(info, false);
			this.parentInfo.Add(logInfo, true);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public LogBlock Log()
	{
		return logInfo;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected CommandState GetCommandState()
	{
		return commandState;
	}



}
