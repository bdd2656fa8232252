/*
 * Connects Button controls to UiAction objects. Binding subscribes the button's Click and KeyPress
 * handlers, copies text and enabled state from the action and records the pair in the base table.
 * Both a click and an Enter press look up the bound action and call Perform with the button.
 * Removal detaches the handlers before the base drops the entry, and Enable, Check and SetText
 * accept only buttons already bound.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// Binds actions to buttons.
/// </summary>
public class ButtonBinder : ControlBinder
{
	public ButtonBinder()
	{
	}

	public override void InstanceAdded(object instance, UiAction action)
	{
		ValidationException.RequireNonNull(instance, action);

		// The type must be exactly Button; a class derived from Button has a different FullName
		// and is rejected.
		if (!instance.GetType().FullName.Equals(typeof(Button).FullName))
		{
			throw new ValidationException("The instance is not a button.");
		}

		Button button = (Button)instance;
		button.Click += new EventHandler(this.OnButtonClick);
		button.KeyPress += new KeyPressEventHandler(this.OnButtonKeyPress);

		// An existing caption is kept; only an empty one takes the action's text.
		if (button.Text.Equals(string.Empty))
		{
			button.Text = action.MenuText;
		}

		button.Enabled = action.Enabled();
		base.InstanceAdded(instance, action);
	}

	public override void InstanceRemoved(object instance)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(Button).FullName))
		{
			throw new ValidationException("The instance is not a button.");
		}

		Button button = (Button)instance;
		// Unsubscribing with a fresh delegate works because delegates compare equal by target and
		// method.
		button.Click -= new EventHandler(this.OnButtonClick);
		button.KeyPress -= new KeyPressEventHandler(this.OnButtonKeyPress);
		base.InstanceRemoved(instance);
	}

	public override void Enable(object instance, bool bEnable)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(Button).FullName))
		{
			throw new ValidationException("The instance is not a button.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}

		Button button = (Button)instance;
		button.Enabled = bEnable;
	}

	/// <summary>
	/// Checks the instance and its binding only; nothing on the button changes.
	/// </summary>
	public override void Check(object instance, bool bCheck)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(Button).FullName))
		{
			throw new ValidationException("The instance is not a button.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}
	}

	public override void SetText(object instance, string text)
	{
		ValidationException.RequireNonNull(instance);

		if (!instance.GetType().FullName.Equals(typeof(Button).FullName))
		{
			throw new ValidationException("The instance is not a button.");
		}

		if (!boundActions.Contains(instance))
		{
			throw new ValidationException(instance.ToString() + " is not bound to an action.");
		}
	}

	private void OnButtonClick(object sender, EventArgs e)
	{
		UiAction action = GetAction(sender);
		Button button = (Button)sender;
		action.Perform(button);
	}

	private void OnButtonKeyPress(object sender, KeyPressEventArgs e)
	{
		// Enter arrives as a carriage return; it runs the click path and is marked handled.
		if (e.KeyChar == '\r')
		{
			this.OnButtonClick(sender, e);
			e.Handled = true;
		}
	}
}
