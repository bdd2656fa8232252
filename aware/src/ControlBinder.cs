/*
 * Base for per-control binders: keeps a table from each bound control to its UiAction, adds and
 * removes entries, and lets subclasses fetch the action for a control that raised an event.
 */
using System;
using System.Collections;

/// <summary>
/// Binds actions to instances of one kind of control.
/// </summary>
public abstract class ControlBinder
{
	protected Hashtable boundActions;

	public abstract void Enable(object instance, bool bEnable);

	public abstract void Check(object instance, bool bCheck);

	public abstract void SetText(object instance, string text);

	public ControlBinder()
	{
		boundActions = new Hashtable();
	}

	public virtual void InstanceAdded(object instance, UiAction action)
	{
		ValidationException.RequireNonNull(instance, action);
		// Hashtable.Add throws on a key already present, so a control can be bound to only one
		// action at a time in a binder.
		boundActions.Add(instance, action);
	}

	public virtual void InstanceRemoved(object instance)
	{
		ValidationException.RequireNonNull(instance);

		// Removing an unbound control is silently ignored.
		if (boundActions.ContainsKey(instance))
		{
			boundActions.Remove(instance);
		}
	}

	public virtual void SetToolTip(object instance, string toolTipText)
	{
	}

	public bool IsBound(object instance)
	{
		return boundActions.ContainsKey(instance);
	}

	protected UiAction GetAction(object instance)
	{
		ValidationException.RequireNonNull(instance);

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException("No action is bound to the instance.");
		}

		return boundActions[instance] as UiAction;
	}
}
