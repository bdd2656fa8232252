using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// Collects the addresses and local files of the documents to assign, each with its rating.
/// </summary>
public class AssignDocumentsDialog : Form
{
	private Label addressLabel;
	private TextBox addressTextBox;
	private Button addButton;
	private Button browseButton;
	private UriPlaylistView uriList;
	private Button okButton;
	private Button cancelButton;

	public AssignDocumentsDialog()
	{
		InitializeComponent();
		FormStyler.ApplyFlatStyle(this);
	}

	/// <summary>
	/// The documents chosen, as changes that add them to the item.
	/// </summary>
	public ArrayList GetChanges(ulong uid, string source)
	{
		ArrayList changes = new ArrayList();
		foreach (RatingListViewBase.RatingListViewItem item in uriList.Items)
		{
			changes.Add(new DocumentService.AddDocumentChange(uid, (Uri)item.Tag, item.Rating, source));
		}
		return changes;
	}

	public int Count
	{
		get
		{
			return uriList.Items.Count;
		}
	}

	/// <summary>
	/// Adds an address, or the path of a local file, to the list.
	/// </summary>
	public void AddAddress(string text)
	{
		text = text.Trim();
		if (text.Length == 0)
		{
			return;
		}
		Uri uri;
		if (File.Exists(text) || Directory.Exists(text))
		{
			uri = new Uri(Path.GetFullPath(text));
		}
		else if (!Uri.TryCreate(text, UriKind.Absolute, out uri))
		{
			throw new CategorizedException("\"" + text + "\" is neither an address nor a file.");
		}
		if (!ContainsUri(uri))
		{
			uriList.AddUri(uri, DocumentRatingConsts.POSITIVE_RATING);
		}
		addressTextBox.Clear();
	}

	private bool ContainsUri(Uri uri)
	{
		foreach (ListViewItem item in uriList.Items)
		{
			if (uri.Equals(item.Tag))
			{
				return true;
			}
		}
		return false;
	}

	private void OnAddClick(object sender, EventArgs e)
	{
		AddAddress(addressTextBox.Text);
		addressTextBox.Focus();
	}

	private void OnBrowseClick(object sender, EventArgs e)
	{
		OpenFileDialog dialog = FileDialogs.OpenFileDialog;
		dialog.Multiselect = true;
		dialog.CheckFileExists = true;
		if (FileDialogs.PromptOpenFileName(dialog) != null)
		{
			foreach (string file in dialog.FileNames)
			{
				AddAddress(file);
			}
		}
	}

	private void OnListChanged(UriPlaylistView sender, EventArgs args)
	{
		okButton.Enabled = uriList.Items.Count > 0;
	}

	private void InitializeComponent()
	{
		addressLabel = new Label();
		addressTextBox = new TextBox();
		addButton = new Button();
		browseButton = new Button();
		uriList = new UriPlaylistView();
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();

		addressLabel.Location = new Point(12, 12);
		addressLabel.Size = new Size(420, 16);
		addressLabel.Text = "Address or file of a document:";

		addressTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		addressTextBox.Location = new Point(12, 32);
		addressTextBox.Size = new Size(250, 20);
		addressTextBox.TabIndex = 0;

		addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		addButton.Location = new Point(270, 30);
		addButton.Size = new Size(75, 24);
		addButton.TabIndex = 1;
		addButton.Text = "&Add";
		addButton.Click += new EventHandler(OnAddClick);

		browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		browseButton.Location = new Point(352, 30);
		browseButton.Size = new Size(80, 24);
		browseButton.TabIndex = 2;
		browseButton.Text = "&Browse...";
		browseButton.Click += new EventHandler(OnBrowseClick);

		uriList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		uriList.Location = new Point(12, 64);
		uriList.Size = new Size(420, 180);
		uriList.TabIndex = 3;
		uriList.UriChanged += new UriPlaylistView.UriChangedHandler(OnListChanged);

		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.DialogResult = DialogResult.OK;
		okButton.Enabled = false;
		okButton.Location = new Point(270, 256);
		okButton.Size = new Size(75, 24);
		okButton.TabIndex = 4;
		okButton.Text = "OK";

		cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(357, 256);
		cancelButton.Size = new Size(75, 24);
		cancelButton.TabIndex = 5;
		cancelButton.Text = "Cancel";

		AcceptButton = addButton;
		CancelButton = cancelButton;
		ClientSize = new Size(444, 292);
		Controls.AddRange(new Control[] { addressLabel, addressTextBox, addButton, browseButton, uriList, okButton, cancelButton });
		FormBorderStyle = FormBorderStyle.Sizable;
		MaximizeBox = false;
		MinimizeBox = false;
		MinimumSize = new Size(360, 240);
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Assign documents";
		ResumeLayout(false);
	}
}
