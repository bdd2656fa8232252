using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// The one registry of the program's actions and of the binders that tie them to
/// menu items, buttons and tool bar buttons. It also holds the undo context of the
/// changes that the actions make.
/// </summary>
public class CommandRegistry
{
	private static CommandRegistry instance = new CommandRegistry();
	private static ushort activeContext = 0;

	private Hashtable actions;
	private Hashtable binders;

	private CommandRegistry()
	{
		actions = new Hashtable();
		binders = new Hashtable();
		binders[typeof(MenuItem)] = new MenuItemBinder();
		binders[typeof(Button)] = new ButtonBinder();
		binders[typeof(ToolBarButton)] = new ToolBarButtonBinder();
	}

	public static CommandRegistry Instance
	{
		get
		{
			return instance;
		}
	}

	public static CommandRegistry GetInstance()
	{
		return instance;
	}

	public static CommandRegistry ActiveFlags()
	{
		return instance;
	}

	/// <summary>
	/// Sets the undo context of the changes that the actions make.
	/// </summary>
	public static void ActiveFlags(ushort context)
	{
		activeContext = context;
	}

	/// <summary>
	/// Where a context is expected, the registry stands for its undo context.
	/// </summary>
	public static implicit operator ushort(CommandRegistry registry)
	{
		return activeContext;
	}

	/// <summary>
	/// Binds the targets to the action of the given type, creating the action on first use.
	/// </summary>
	public void Execute(Type actionType, object[] targets)
	{
		GetPlugin(actionType).AddActions(targets);
	}

	/// <summary>
	/// The action of the given type, created on first use.
	/// </summary>
	public UiAction GetPlugin(Type actionType)
	{
		UiAction action = (UiAction)actions[actionType];

		if (action == null)
		{
			action = (UiAction)Activator.CreateInstance(actionType);
			actions[actionType] = action;
		}

		return action;
	}

	/// <summary>
	/// The binder for the kind of control the target is, or null.
	/// </summary>
	public ControlBinder GetPlugin(object target)
	{
		ValidationException.RequireNonNull(target);
		return (ControlBinder)binders[target.GetType()];
	}

	public void UpdateAll()
	{
		foreach (UiAction action in new ArrayList(actions.Values))
		{
			action.Update();
		}
	}

	public void DisposeAll()
	{
		foreach (UiAction action in actions.Values)
		{
			action.ClearActions();

			if (action is IDisposable)
			{
				((IDisposable)action).Dispose();
			}
		}

		actions.Clear();
	}

	public int CommandCount()
	{
		return actions.Count;
	}
}
