/*
 * Shows a message above a list of URIs, with an OK button that closes the dialog with
 * DialogResult.OK. Callers fill it through SetMessage and SetUris before showing it. The list
 * draws its own rows with banded backgrounds and path-style ellipses.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
public class UriListDialog : Form
{
	private Label messageLabel;
	private Button okButton;
	private ListBox uriListBox;
	private System.ComponentModel.Container components = null;

#region Initialization

	//--------------------------------
	public UriListDialog()
	{
		this.InitializeComponent();

		// Applied after InitializeComponent so the styler sees the finished controls.
		FormStyler.ApplyFlatStyle(this);
	}
	//--------------------------------
	protected override void Dispose (bool disposing) 
	{
		if( disposing )		
		{
			if( components != null )
				components.Dispose();
		}
		base.Dispose(disposing);
	}

#endregion

#region Event

	//--------------------------------

	private void OnListBoxResize(object sender, EventArgs e)
	{
		// Redraws on resize so each row's ellipsis is recomputed for the new width.
		uriListBox.Refresh();
	}
	//--------------------------------
	private void OnListBoxDrawItem(object sender, DrawItemEventArgs e)
	{
    // Rows are 1.4 times the font height, truncated: a 12-pixel font gives 16.8, so 16-pixel rows.
    uriListBox.ItemHeight = (int)(this.Font.GetHeight(e.Graphics.DpiY) * 1.4);
    StringFormat stringFormat=new StringFormat();
    stringFormat.Trimming=StringTrimming.EllipsisPath;

    Brush brush ;
    // Odd-indexed rows that aren't selected get the ControlLight band; others use the state's own
    // back colour.
    if(e.Index % 2 == 1 && ((e.State & DrawItemState.Selected) == 0))
    {
		  brush = new SolidBrush(SystemColors.ControlLight);
    }
    else
    {
		  brush = new SolidBrush(e.BackColor);
    }

		e.Graphics.FillRectangle(brush, e.Bounds);
    brush.Dispose();

    // Index -1 names no item, so only the background is painted.
    if(e.Index < 0)
    {
      stringFormat.Dispose();
      return;
    }

    string text=uriListBox.Items[e.Index].ToString();
		Brush textBrush = new SolidBrush(e.ForeColor);
		e.Graphics.DrawString(text, e.Font, textBrush, e.Bounds, stringFormat);
    textBrush.Dispose();
    stringFormat.Dispose();
  }

#endregion

#region Private Method

	//--------------------------------
	private void InitializeComponent()
	{
		this.messageLabel = new Label();
		this.okButton = new Button();
		this.uriListBox = new ListBox();
		this.SuspendLayout();
		this.messageLabel.Anchor=((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
		this.messageLabel.Location = new Point(14, 16);
		this.messageLabel.Name = StringDecoder.Decode("\u0005<;36?>\u0016;8?6");
		this.messageLabel.Size = new Size(290, 16);
		this.messageLabel.TabIndex = 1;
		this.messageLabel.Text = "こちらの三項目が退避対象です。";
		this.okButton.Anchor=AnchorStyles.Bottom;
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(112, 224);
		this.okButton.Name = StringDecoder.Decode("\u000551\u0018/..54");
		this.okButton.Size = new Size(88, 24);
		this.okButton.TabIndex = 3;
		this.okButton.Text = StringDecoder.Decode("\u0015\u0011");
		this.uriListBox.Anchor=((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
		this.uriListBox.DrawMode = DrawMode.OwnerDrawFixed;
		this.uriListBox.Location = new Point(16, 40);
		this.uriListBox.Name = StringDecoder.Decode("\u0005<;36?>\u001E59)");
		this.uriListBox.Size = new Size(284, 147);
		this.uriListBox.TabIndex = 4;
		this.uriListBox.Resize+=new EventHandler(OnListBoxResize);
		this.uriListBox.DrawItem+=new DrawItemEventHandler(OnListBoxDrawItem);
		this.AcceptButton = this.okButton;
		this.AutoScaleBaseSize = Form.GetAutoScaleSize(this.Font).ToSize();
		this.ClientSize = new System.Drawing.Size(296, 262);
		this.ControlBox = false;
		this.Controls.AddRange(new Control[]{this.uriListBox, this.okButton, this.messageLabel});
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new Size(318, 296);
		this.Name = StringDecoder.Decode("\u00137*5(.\u001C;36?>\u001E3;65=");
		this.ShowInTaskbar = false;
		this.SizeGripStyle = SizeGripStyle.Hide;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "";
		this.ResumeLayout(false);
  }

#endregion

#region QStorageAccessor

	//--------------------------------

	/// <summary>
	/// Sets the message above the list.
	/// </summary>
	public void SetMessage(string text)
	{
		this.messageLabel.Text = text;
	}

	//--------------------------------

	/// <summary>
	/// 指定されたUri群を、ファイルの場合はローカルパス、それ以外はUri表記でリストに表示する。
	/// </summary>
	public void SetUris(ArrayList uris)
	{
		this.uriListBox.Items.Clear();
		if(uris != null)
		{
			// Each element must be a Uri, since the foreach casts it; a null list only clears the
			// box.
			string[] pathsOrUrls = new string[uris.Count];
			int childIndex	= 0;
			foreach(Uri uri in uris)
			{
				pathsOrUrls[childIndex] =  uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
				++childIndex;
			}
			
			this.uriListBox.Items.AddRange(pathsOrUrls);
		}
	}

#endregion

}
