using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The view of a folder: its name above the grid of its documents.
/// </summary>
public class DocumentView : ViewBase
{
	private Label titleLabel;
	private DocumentGridPanel documentGrid;
	private ulong currentUid;
	private BackendService.ChangeCallback nameChangedHandler;

	public DocumentView()
	{
		nameChangedHandler = new BackendService.ChangeCallback(this.OnNameChanged);
		SuspendLayout();
		Size = new Size(454, 420);
		titleLabel = new Label();
		titleLabel.Location = new Point(4, 8);
		titleLabel.Size = new Size(Width - 8, 18);
		titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		titleLabel.Font = FormStyler.BoldFont10;
		documentGrid = new DocumentGridPanel(new Size(Width, Height - 32));
		documentGrid.Location = new Point(0, 32);
		documentGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		Controls.Add(titleLabel);
		Controls.Add(documentGrid);
		ResumeLayout(false);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// a view disposed while shown stops following its folder
			BackendService.GetInstance().RemoveChangeCallback(nameChangedHandler);
		}

		base.Dispose(disposing);
	}

	public override void ReinitializeView(ulong uid)
	{
		currentUid = uid;
		titleLabel.Text = ServiceLocator.GetTreeViewSelection().SelectedNodeName;
	}

	public override void SaveViewSettings()
	{
		documentGrid.SwitchDocument(0, GetViewState());
	}

	/// <summary>
	/// Shows the documents while the view is shown, and lets them go when it is hidden.
	/// </summary>
	protected override void OnParentChanged(EventArgs args)
	{
		base.OnParentChanged(args);

		if (Parent != null)
		{
			documentGrid.SwitchDocument(DocumentService.GetInstance().FindDocumentUid(currentUid), GetViewState());
			BackendService.GetInstance().AddChangeCallback(nameChangedHandler);
		}
		else
		{
			documentGrid.SwitchDocument(0, GetViewState());
			BackendService.GetInstance().RemoveChangeCallback(nameChangedHandler);
		}

		CommandRegistry.ActiveFlags().UpdateAll();
	}

	/// <summary>
	/// Retitles the view when its folder is renamed.
	/// </summary>
	private void OnNameChanged(ulong sender, BackendService.DocumentChangedArgs args)
	{
		if (sender == currentUid)
		{
			titleLabel.Text = args.GetNewName();
		}
	}
}
