using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Binds actions to tool bar buttons.
/// </summary>
public class ToolBarButtonBinder : ControlBinder
{
	private ArrayList hookedToolBars;

	public ToolBarButtonBinder()
	{
		hookedToolBars = new ArrayList();
	}

	public override void InstanceAdded(object instance, UiAction action)
	{
		ValidationException.RequireNonNull(instance, action);
		ToolBarButton button = (ToolBarButton)instance;
		ToolBar toolBar = button.Parent;

		if (toolBar == null)
		{
			throw new ValidationException("The tool bar button has no tool bar.");
		}

		if (!hookedToolBars.Contains(toolBar))
		{
			toolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.OnButtonClick);
			hookedToolBars.Add(toolBar);
		}

		if (action.Image != null)
		{
			if (toolBar.ImageList == null)
			{
				toolBar.ImageList = new ImageList();
			}

			toolBar.ImageList.Images.Add(action.Image);
			button.ImageIndex = toolBar.ImageList.Images.Count - 1;
		}

		button.Text = action.MenuText;
		button.ToolTipText = action.ToolTip();
		button.Enabled = action.Enabled();
		base.InstanceAdded(instance, action);
	}

	public override void Enable(object instance, bool bEnable)
	{
		((ToolBarButton)instance).Enabled = bEnable;
	}

	public override void Check(object instance, bool bCheck)
	{
		((ToolBarButton)instance).Pushed = bCheck;
	}

	public override void SetText(object instance, string text)
	{
		((ToolBarButton)instance).Text = text == null ? string.Empty : text;
	}

	public override void SetToolTip(object instance, string toolTipText)
	{
		((ToolBarButton)instance).ToolTipText = toolTipText;
	}

	private void OnButtonClick(object sender, ToolBarButtonClickEventArgs e)
	{
		if (IsBound(e.Button))
		{
			GetAction(e.Button).Perform((ToolBar)sender);
		}
	}
}
