using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A view with a header showing the item's image and name above a set of tabs.
/// </summary>
public abstract class TabbedViewBase : ViewBase
{
	protected TabControl tabControl;
	protected Panel headerPanel;
	protected ulong currentUid;
	protected Hashtable currentState;
	protected System.ComponentModel.Container components;

	private PictureBox titleImage;
	private Label titleLabel;
	private BackendService.ChangeCallback nameChangedHandler;

	public TabbedViewBase()
	{
		nameChangedHandler = new BackendService.ChangeCallback(this.OnNameChanged);
		currentState = new Hashtable();
		Size = new Size(454, 420);
		InitializeControls();
		InitializeHelp();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// a view disposed while shown stops following its item
			RemoveFacadeEventHandlers();
		}

		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	public override void ReinitializeView(ulong uid)
	{
		currentUid = uid;
		currentState = GetViewState();
		SetTitle(ServiceLocator.GetTreeViewSelection().SelectedNodeName);
	}

	public virtual void SuspendDrawing()
	{
	}

	public virtual void ResumeDrawing()
	{
	}

	/// <summary>
	/// Shows the name of the item in the header, with the image of the selected node.
	/// </summary>
	public void SetTitle(string title)
	{
		titleLabel.Text = title;
		titleImage.Image = ServiceLocator.GetTreeViewSelection().SelectedNodeImage;
	}

	/// <summary>
	/// Creates the header and the tab control.
	/// </summary>
	protected virtual void InitializeControls()
	{
		headerPanel = new Panel();
		titleImage = new PictureBox();
		titleLabel = new Label();
		tabControl = new TabControl();

		headerPanel.SuspendLayout();
		headerPanel.Location = new Point(0, 0);
		headerPanel.Size = new Size(Width, 32);
		headerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		titleImage.Location = new Point(4, 8);
		titleImage.Size = new Size(16, 16);
		titleImage.SizeMode = PictureBoxSizeMode.CenterImage;
		titleLabel.Location = new Point(24, 8);
		titleLabel.Size = new Size(Width - 28, 18);
		titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		titleLabel.Font = FormStyler.BoldFont10;
		headerPanel.Controls.Add(titleImage);
		headerPanel.Controls.Add(titleLabel);
		headerPanel.ResumeLayout(false);
		Controls.Add(headerPanel);
		tabControl.SelectedIndexChanged += new EventHandler(this.HideUnselectedPages);
	}

	/// <summary>
	/// Hides every page but the selected one: Mono's tab control leaves the page it showed
	/// visible when its selection goes to none.
	/// </summary>
	private void HideUnselectedPages(object sender, EventArgs e)
	{
		foreach (TabPage page in tabControl.TabPages)
		{
			if (page != tabControl.SelectedTab)
			{
				page.Hide();
			}
		}
	}

	protected virtual void InitializeHelp()
	{
	}

	/// <summary>
	/// The height left for the tabs below the header.
	/// </summary>
	protected virtual int GetTotalPanelHeight()
	{
		return Height - headerPanel.Bottom;
	}

	protected virtual void AddActionEventHandlers()
	{
	}

	protected virtual void RemoveActionEventHandlers()
	{
	}

	protected virtual void AddFacadeEventHandlers()
	{
		BackendService.GetInstance().AddChangeCallback(nameChangedHandler);
		// a rename handed on before the view followed its item, as a new search's, is in the item's name
		FileSystemNode item = IdentifiedObject.FindByUid(currentUid, false) as FileSystemNode;
		if (item != null)
		{
			SetTitle(item.GetLabel());
		}
	}

	protected virtual void RemoveFacadeEventHandlers()
	{
		BackendService.GetInstance().RemoveChangeCallback(nameChangedHandler);
	}

	/// <summary>
	/// Retitles the view when its item is renamed.
	/// </summary>
	protected abstract void OnNameChanged(ulong sender, BackendService.DocumentChangedArgs args);

	/// <summary>
	/// Follows the item and the actions while the view is shown.
	/// </summary>
	protected override void OnParentChanged(EventArgs args)
	{
		if (Parent != null)
		{
			AddActionEventHandlers();
			AddFacadeEventHandlers();
		}
		else
		{
			RemoveActionEventHandlers();
			RemoveFacadeEventHandlers();
		}

		base.OnParentChanged(args);
	}
}
