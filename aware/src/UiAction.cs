/*
 * Base for commands bound to controls. Perform refreshes the action through Update, then, only
 * when enabled, raises BeforePerform, runs the subclass's InternalPerform and raises AfterPerform
 * if that returned true. Targets live in a nested list whose insert, remove and clear hooks call
 * each control's binder from the registry, so adding a control binds it and removing unbinds it.
 * Setters for enabled state, checked state, text and tool tip store the value and push it to the
 * targets through their binders.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A user action that can be bound to several controls, keeping their
/// text, tool tip, enabled and checked state in step.
/// </summary>
public abstract class UiAction
{
	#region UiAction fields
	/// <summary>
	/// Every change to this list passes through its hooks, which bind or unbind the control with
	/// its binder.
	/// </summary>
	private TargetList targets;

	/// <summary>
	/// Returns whether the work was done; false suppresses AfterPerform.
	/// </summary>
	protected abstract bool InternalPerform(Control sender);

	protected Image image = null;
	protected string menuText = string.Empty;
	protected string toolTip = string.Empty;
	protected Shortcut shortcut = Shortcut.None;
	private bool enabled = true;
	private bool isChecked = false;
	#endregion UiAction fields

	public delegate void ActionHandler();
	public delegate void ActionHandler2();

	/// <summary>
	/// Raised before the action is performed.
	/// </summary>
	public event ActionHandler BeforePerform;

	/// <summary>
	/// Raised after the action was performed successfully.
	/// </summary>
	public event ActionHandler2 AfterPerform;

	public UiAction()
	{
		targets = new TargetList(this);
	}

	#region UiAction methods
	/// <summary>
	/// Performs the action if it is enabled.
	/// </summary>
	/// <param name="sender">The control that triggered the action.</param>
	public void Perform(Control sender)
	{
		// Update runs first so a subclass can recompute the enabled state before it is tested.
		Update();

		if (this.Enabled())
		{
			if (BeforePerform != null)
			{
				BeforePerform();
			}

			bool performed = InternalPerform(sender);

			if (AfterPerform != null)
			{
				if (performed)
				{
					AfterPerform();
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the state of the action.
	/// </summary>
	public virtual void Update()
	{
	}

	/// <summary>
	/// Whether the action is enabled, as its last update left it.
	/// </summary>
	public virtual bool IsEnabled()
	{
		// Reads the same field as Enabled().
		return enabled;
	}

	public void AddBeforePerform(ActionHandler handler)
	{
		BeforePerform += handler;
	}

	public void RemoveBeforePerform(ActionHandler handler)
	{
		BeforePerform -= handler;
	}

	public void AddAfterPerform(ActionHandler2 handler)
	{
		AfterPerform += handler;
	}

	public void RemoveAfterPerform(ActionHandler2 handler)
	{
		AfterPerform -= handler;
	}

	public void ClearActions()
	{
		targets.Clear();
	}

	/// <summary>
	/// Each item is bound on insertion; a control already bound in the same binder makes that
	/// binder's table throw.
	/// </summary>
	public void AddActions(params object[] items)
	{
		targets.AddRange(items);
	}

	public void RemoveAction(object item)
	{
		targets.RemoveTarget(item);
	}

	public bool HasAction(object item)
	{
		return targets.Contains(item);
	}
	#endregion UiAction methods

	#region UiAction props
	public Image Image
	{
		get
		{
			return image;
		}
	}

	public bool Enabled()
	{
		return enabled;
	}

	public void Enabled(bool value)
	{
		enabled = value;
		CommandRegistry registry = CommandRegistry.Instance;
		ControlBinder binder;

		foreach (object target in targets)
		{
			binder = registry.GetPlugin(target);

			// Controls with no binder, or not currently bound, are skipped.
			if (binder != null && binder.IsBound(target))
			{
				binder.Enable(target, enabled);
			}
		}
	}

	public bool Checked
	{
		get
		{
			return isChecked;
		}
		set
		{
			isChecked = value;
			CommandRegistry registry = CommandRegistry.Instance;

			foreach (object target in targets)
			{
				// Calls Check for each target; ButtonBinder's Check changes nothing, so only menu
				// items show the mark.
				registry.GetPlugin(target).Check(target, isChecked);
			}
		}
	}

	public int TargetCount
	{
		get
		{
			return targets.Count;
		}
	}

	public string MenuText
	{
		get
		{
			return menuText;
		}
		set
		{
			menuText = value;
			CommandRegistry registry = CommandRegistry.Instance;
			ControlBinder binder;

			foreach (object target in targets)
			{
				binder = registry.GetPlugin(target);

				if (binder != null && binder.IsBound(target))
				{
					binder.SetText(target, menuText);
				}
			}
		}
	}

	/// <summary>
	/// The tool tip of the action.
	/// </summary>
	public string ToolTip()
	{
		return toolTip;
	}

	public void ToolTip(string value)
	{
		toolTip = value;
		CommandRegistry registry = CommandRegistry.Instance;
		ControlBinder binder;

		foreach (object target in targets)
		{
			binder = registry.GetPlugin(target);

			if (binder != null && binder.IsBound(target))
			{
				// ControlBinder.SetToolTip does nothing by default, so only binders that override
				// it show the text.
				binder.SetToolTip(target, toolTip);
			}
		}
	}

	public Shortcut Shortcut
	{
		get
		{
			return shortcut;
		}
	}
	#endregion UiAction props

	#region TargetList
	/// <summary>
	/// The controls bound to an action; keeps the binders informed.
	/// </summary>
	private class TargetList : CollectionBase
	{
		/// <summary>
		/// The action passed to each binder's InstanceAdded when a control is inserted.
		/// </summary>
		private UiAction owner;

		internal TargetList(UiAction action)
		{
			ValidationException.RequireNonNull(action);
			owner = action;
		}

		public void AddRange(params object[] items)
		{
			ValidationException.RequireNonNull(items);

			foreach (object item in items)
			{
				base.List.Add(item);
			}
		}

		public void RemoveTarget(object item)
		{
			ValidationException.RequireNonNull(item);

			if (base.List.Contains(item))
			{
				base.List.Remove(item);
				return;
			}

			// Removing a control that is not in the list is an error rather than a no-op.
			throw new ValidationException("The target " + item.ToString() + " is not bound to this action.");
		}

		public bool Contains(object item)
		{
			return base.List.Contains(item);
		}

		/// <summary>
		/// Runs after the item is in the list and binds it to the owning action.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			CommandRegistry registry = CommandRegistry.Instance;
			registry.GetPlugin(value).InstanceAdded(value, owner);
		}

		/// <summary>
		/// Runs before the item leaves the list, so the binder unbinds it while it is still a
		/// target.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			CommandRegistry registry = CommandRegistry.Instance;
			registry.GetPlugin(value).InstanceRemoved(value);
		}

		/// <summary>
		/// CollectionBase calls this before emptying the list, so every current target can still be
		/// enumerated and unbound.
		/// </summary>
		protected override void OnClear()
		{
			IEnumerator enumerator = base.List.GetEnumerator();
			CommandRegistry registry = CommandRegistry.Instance;

			while (enumerator.MoveNext())
			{
				registry.GetPlugin(enumerator.Current).InstanceRemoved(enumerator.Current);
			}
		}
	}
	#endregion TargetList
}
