/*
 * Connects MenuItem objects to UiAction objects. Binding subscribes the item's Click, hooks the
 * Popup of its parent menu, and copies text, shortcut, enabled and checked state from the action.
 * When a hooked menu opens, each non-separator item under it has its action updated, and a click
 * performs the action with the owning form or the context menu's source control. The hookedMenus
 * list is shared between binding and removal so each parent is subscribed once and unsubscribed
 * only after its last bound item leaves.
 */
using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Binds actions to menu items.
/// </summary>
public class MenuItemBinder : ControlBinder
{
	/// <summary>
	/// Parent menus whose Popup event currently runs OnMenuPopup; prevents a second subscription
	/// when several items share a parent.
	/// </summary>
	private ArrayList hookedMenus;

	public MenuItemBinder()
	{
		hookedMenus = new ArrayList();
	}

	public override void InstanceAdded(object instance, UiAction action)
	{
		ValidationException.RequireNonNull(instance, action);

		if (!instance.GetType().FullName.Equals(typeof(MenuItem).FullName))
		{
			throw new ValidationException("The instance is not a menu item.");
		}

		MenuItem item = (MenuItem)instance;
		item.Click += new EventHandler(this.OnItemClick);
		// The item must already sit in a menu, since HookParent throws when it has no parent.
		this.HookParent(item);

		// Unlike buttons, the item's own text is replaced whenever the action supplies non-empty
		// text.
		if (!action.MenuText.Equals(string.Empty))
		{
			item.Text = action.MenuText;
		}

		if (!action.Shortcut.Equals(Shortcut.None))
		{
			item.Shortcut = action.Shortcut;
		}

		item.Enabled = action.Enabled();
		item.Checked = action.Checked;
		base.InstanceAdded(instance, action);
	}

	public override void InstanceRemoved(object instance)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(MenuItem).FullName))
		{
			throw new ValidationException("The instance is not a menu item.");
		}

		MenuItem item = (MenuItem)instance;
		item.Click -= new EventHandler(this.OnItemClick);
		// Runs before the base removes the entry, so the item is still in boundActions while the
		// other items are scanned.
		this.UnhookParent(item);
		base.InstanceRemoved(instance);
	}

	public override void Enable(object instance, bool bEnable)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(MenuItem).FullName))
		{
			throw new ValidationException("The instance is not a menu item.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}

		MenuItem item = (MenuItem)instance;
		item.Enabled = bEnable;
	}

	public override void Check(object instance, bool bCheck)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(MenuItem).FullName))
		{
			throw new ValidationException("The instance is not a menu item.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}

		MenuItem item = (MenuItem)instance;
		item.Checked = bCheck;
	}

	public override void SetText(object instance, string text)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(MenuItem).FullName))
		{
			throw new ValidationException("The instance is not a menu item.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}

		MenuItem item = (MenuItem)instance;
		item.Text = text == null ? string.Empty : text;
	}

	/// <summary>
	/// Refreshes the actions of the items of a menu that is about to open.
	/// </summary>
	private void OnMenuPopup(object sender, EventArgs e)
	{
		Menu menu = (Menu)sender;
		UiAction action;

		foreach (MenuItem item in menu.MenuItems)
		{
			// Separators with text "-" are skipped; every other item in the menu must be bound, or
			// GetAction throws.
			if (item.Text != "-")
			{
				action = GetAction(item);
				action.Update();
			}
		}
	}

	private void OnItemClick(object sender, EventArgs e)
	{
		UiAction action = GetAction(sender);
		MenuItem item = (MenuItem)sender;
		Control source = null;
		// Example: an item under a form's main menu passes that form; one under a context menu
		// passes the control it opened over; otherwise Perform gets null.
		MainMenu mainMenu = item.GetMainMenu();

		if (mainMenu != null)
		{
			source = mainMenu.GetForm();
		}
		else
		{
			ContextMenu contextMenu = item.GetContextMenu();

			if (contextMenu != null)
			{
				source = contextMenu.SourceControl;
			}
		}

		action.Perform(source);
	}

	private void HookParent(MenuItem item)
	{
		Menu parent = item.Parent;

		if (parent == null)
		{
			throw new ValidationException("The menu item has no parent menu.");
		}

		// Only submenus and context menus are hooked; items directly under a MainMenu have another
		// parent type and get no popup refresh.
		if (parent is MenuItem)
		{
			if (!hookedMenus.Contains(parent))
			{
				MenuItem parentItem = (MenuItem)parent;
				parentItem.Popup += new EventHandler(this.OnMenuPopup);
				hookedMenus.Add(parent);
			}
		}
		else if (parent is ContextMenu && !hookedMenus.Contains(parent))
		{
			ContextMenu contextMenu = (ContextMenu)parent;
			contextMenu.Popup += new EventHandler(this.OnMenuPopup);
			hookedMenus.Add(parent);
		}
	}

	private void UnhookParent(MenuItem item)
	{
		Menu parent = item.Parent;

		if (parent == null)
		{
			throw new ValidationException("The menu item has no parent menu.");
		}

		// Every key in this table is a MenuItem, as InstanceAdded accepts nothing else. Example:
		// with A and B bound under one submenu, removing A finds B and keeps the hook; removing B
		// then finds none and unhooks.
		foreach (MenuItem bound in boundActions.Keys)
		{
			if (bound != item && bound.Parent == parent)
			{
				// the other items bound under this menu still refresh when it opens
				return;
			}
		}

		if (parent is MenuItem)
		{
			if (hookedMenus.Contains(parent))
			{
				MenuItem parentItem = (MenuItem)parent;
				parentItem.Popup -= new EventHandler(this.OnMenuPopup);
				hookedMenus.Remove(parent);
			}
		}
		else if (parent is ContextMenu && hookedMenus.Contains(parent))
		{
			ContextMenu contextMenu = (ContextMenu)parent;
			contextMenu.Popup -= new EventHandler(this.OnMenuPopup);
			hookedMenus.Remove(parent);
		}
	}
}
