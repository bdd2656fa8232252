using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// A view of the right pane, showing the item selected in the tree. The views keep
/// their settings (grid layouts, quick search fields) in one table, which the main
/// window saves and restores across a restart.
/// </summary>
public abstract class ViewBase : UserControl
{
	private static Hashtable viewStates = new Hashtable();

	/// <summary>
	/// The settings of all views, by view.
	/// </summary>
	public static Hashtable ViewStates()
	{
		return viewStates;
	}

	public static void SetViewStates(Hashtable states)
	{
		viewStates = states == null ? new Hashtable() : states;
	}

	/// <summary>
	/// The settings of this kind of view.
	/// </summary>
	protected Hashtable GetViewState()
	{
		Hashtable state = (Hashtable)viewStates[GetType().Name];

		if (state == null)
		{
			state = new Hashtable();
			viewStates[GetType().Name] = state;
		}

		return state;
	}

	/// <summary>
	/// Shows the item of the given id.
	/// </summary>
	public abstract void ReinitializeView(ulong uid);

	/// <summary>
	/// Stores the settings of the view in its table.
	/// </summary>
	public virtual void SaveViewSettings()
	{
	}
}
