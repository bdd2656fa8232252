/*
 * Shows the details of one FacadeDocument in a read-only dialog. ShowDocument fills the icon,
 * title, path, optional size, stored location, abstract, terms, source and date. While it runs, it
 * creates one Graphics from the window handle and shares it with SetText, which uses it to measure
 * each wrapped text box. The Graphics is disposed in a finally block. FormatSize turns a byte
 * count into a scaled value with a unit, followed by the exact count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// Summary description for DocumentDetailsForm.
/// </summary>
public class DocumentDetailsForm : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button okButton;
	private System.Windows.Forms.TabControl tabControl;
	private System.Windows.Forms.TabPage generalTabPage;
	private System.Windows.Forms.PictureBox iconPictureBox;
	private System.Windows.Forms.TextBox nameTextBox;
	private System.Windows.Forms.Label separator1;
	private System.Windows.Forms.Label pathLabel;
	private System.Windows.Forms.Label sizeLabel;
	private System.Windows.Forms.Label locationLabel;
	private System.Windows.Forms.TextBox pathTextBox;
	private System.Windows.Forms.TextBox sizeTextBox;
	private System.Windows.Forms.TextBox locationTextBox;
	private System.Windows.Forms.Label separator2;
	private System.Windows.Forms.Label abstractLabel;
	private System.Windows.Forms.TextBox abstractTextBox;
	private System.Windows.Forms.TextBox termsTextBox;
	private System.Windows.Forms.Label termsLabel;
	private System.Windows.Forms.Label separator3;
	private System.Windows.Forms.Label dateLabel;
	private System.Windows.Forms.Label sourceLabel;
	private System.Windows.Forms.TextBox dateTextBox;
	private System.Windows.Forms.TextBox sourceTextBox;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public DocumentDetailsForm()
	{
		this.InitializeComponent();

		// Styling runs after InitializeComponent, because the controls it changes must already
		// exist.
		FormStyler.ApplyFlatStyle(this);
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Private Members
	/// <summary>
	/// When isSearchResult is true, the size row stays hidden and the terms box shows match terms
	/// instead of key terms.
	/// </summary>
	public void ShowDocument(FacadeDocument document, bool isSearchResult)
	{
		ValidationException.RequireNonNull(new object[] { document });

		// 创建一个与此窗口句柄（如果有）关联的 Graphics。
		Graphics graphics = Graphics.FromHwnd(this.Handle);

		try
		{
			DocumentService service = DocumentService.GetInstance();

			iconPictureBox.Image = null;
			string filePath = document.FilePath;
			// The icon is looked up by extension alone. For "C:\a\b.pdf" the text from the last
			// '.' is ".pdf". A path with no dot leaves the picture empty.
			if (filePath != null && filePath.LastIndexOf('.') >= 0)
			{
				ShellIconLoader iconLoader = new ShellIconLoader(filePath.Substring(filePath.LastIndexOf('.')), 256);

				Bitmap bitmap = iconLoader.Icon.ToBitmap();
				bitmap.MakeTransparent();

				iconPictureBox.Image = bitmap;
			}

			com.renbeNor.aware.domainFacade.FacadeDocument.DocumentTitleInfo titleInfo = document.TitleInfo;
			SetText(graphics, nameTextBox, titleInfo.Title);
			// File URIs are shown as local paths, and any other URI as its absolute text.
			SetText(graphics, pathTextBox, titleInfo.SourceUri.IsFile ? titleInfo.SourceUri.LocalPath : titleInfo.SourceUri.AbsoluteUri);

			// The size row is hidden first, so it stays hidden unless the non-search branch below
			// finds a file size.
			sizeLabel.Visible = false;

			sizeTextBox.Text = StringDecoder.Decode("");
			sizeTextBox.Visible = false;

			if(isSearchResult == false)
			{
				if(document.SourceInfo.HasFileSize)
				{
					ulong size = document.SourceInfo.Size;
					sizeTextBox.Text = this.FormatSize(size);
					sizeTextBox.Visible = true;
					sizeLabel.Visible = true;
				}
			}
			
			SetText(graphics, locationTextBox, service.GetDocumentPath(document.UID)); 
			SetText(graphics, abstractTextBox, document.Abstract); 
			SetText(graphics, termsTextBox,  isSearchResult ? document.MatchTerms :document.KeyTerms);
			sourceTextBox.Text = document.Source;

			dateTextBox.Text = document.DateTime.ToString();
		}
		finally
		{
			// Disposing here releases the Graphics even if a lookup or a control update throws.
			graphics.Dispose();
		}
	}

	/// <summary>
	/// For example, 1536 bytes is at least 1024 but below 1024*1024, so it takes the last branch:
	/// value = 1536/1024 = 1.5. That is below 100, so the short-format path is used.
	/// </summary>
	private string FormatSize(ulong bytes)
	{
		string result;

		// 判断字节是什么单位。
		if (bytes < 1024ul)
		{
			result = bytes + StringDecoder.Decode("z8#.?)");
		}
		else
		{
			double value;
			string unit;
			if (bytes >= 1024*1024*1024)
			{
				value = ((double) bytes / (1024 * 1024 * 1024));
				unit = StringDecoder.Decode("\u001D\u0018");
			}
			else if (bytes >= 1024*1024)
			{
				value = ((double) bytes / (1024 * 1024));
				unit = StringDecoder.Decode("\u0017\u0018");
			}
			else
			{
				value = ((double) bytes / 1024);
				unit = StringDecoder.Decode("\u0011\u0018");
			}

			if (value >= 100)
			{
				result = value.ToString(StringDecoder.Decode("y")) + StringDecoder.Decode("z") + unit;
			}
			else
			{
				// Only the first four characters of the formatted value are kept. This relies on
				// the format producing at least four characters.
				result = value.ToString(StringDecoder.Decode("ytjjj")).Substring(0, 4) + StringDecoder.Decode("z") + unit;
			}
		}

		// A count of zero gets only the scaled part. Any nonzero count also gets its exact byte
		// count appended.
		if(bytes > 0)
			result += StringDecoder.Decode("zr") + bytes.ToString(StringDecoder.Decode("yvy")) + StringDecoder.Decode("");
		return result;
	}

	private void SetText(Graphics graphics, TextBox textBox, string text)
	{
		textBox.Text = text;

		// Measuring against the box's client width wraps the text the way the multi-line box does.
		// The measured height can then be compared with the visible height. A scrollbar set here
		// is never removed later by this method.
		SizeF size = graphics.MeasureString(text, textBox.Font, textBox.ClientRectangle.Width);
		if (size.Height > textBox.ClientRectangle.Height) textBox.ScrollBars = ScrollBars.Vertical;
	}
	#endregion

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.okButton = new System.Windows.Forms.Button();
		this.tabControl = new System.Windows.Forms.TabControl();
		this.generalTabPage = new System.Windows.Forms.TabPage();
		this.dateTextBox = new System.Windows.Forms.TextBox();
		this.sourceTextBox = new System.Windows.Forms.TextBox();
		this.dateLabel = new System.Windows.Forms.Label();
		this.sourceLabel = new System.Windows.Forms.Label();
		this.separator3 = new System.Windows.Forms.Label();
		this.termsTextBox = new System.Windows.Forms.TextBox();
		this.termsLabel = new System.Windows.Forms.Label();
		this.abstractTextBox = new System.Windows.Forms.TextBox();
		this.abstractLabel = new System.Windows.Forms.Label();
		this.separator2 = new System.Windows.Forms.Label();
		this.locationTextBox = new System.Windows.Forms.TextBox();
		this.sizeTextBox = new System.Windows.Forms.TextBox();
		this.pathTextBox = new System.Windows.Forms.TextBox();
		this.locationLabel = new System.Windows.Forms.Label();
		this.sizeLabel = new System.Windows.Forms.Label();
		this.pathLabel = new System.Windows.Forms.Label();
		this.separator1 = new System.Windows.Forms.Label();
		this.nameTextBox = new System.Windows.Forms.TextBox();
		this.iconPictureBox = new System.Windows.Forms.PictureBox();
		this.tabControl.SuspendLayout();
		this.generalTabPage.SuspendLayout();
		this.SuspendLayout();
		// 
		// okButton
		// 
		this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.okButton.Location = new System.Drawing.Point(160, 456);
		this.okButton.Name = "";
		this.okButton.TabIndex = 1;
		this.okButton.Text = StringDecoder.Decode("\u0015\u0011");
		// 
		// tabControl
		// 
		this.tabControl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.tabControl.Controls.Add(this.generalTabPage);
		this.tabControl.Location = new System.Drawing.Point(8, 8);
		this.tabControl.Name = "";
		this.tabControl.SelectedIndex = 0;
		this.tabControl.Size = new System.Drawing.Size(374, 440);
		this.tabControl.TabIndex = 0;
		// 
		// generalTabPage
		// 
		this.generalTabPage.Controls.Add(this.dateTextBox);
		this.generalTabPage.Controls.Add(this.sourceTextBox);
		this.generalTabPage.Controls.Add(this.dateLabel);
		this.generalTabPage.Controls.Add(this.sourceLabel);
		this.generalTabPage.Controls.Add(this.separator3);
		this.generalTabPage.Controls.Add(this.termsTextBox);
		this.generalTabPage.Controls.Add(this.termsLabel);
		this.generalTabPage.Controls.Add(this.abstractTextBox);
		this.generalTabPage.Controls.Add(this.abstractLabel);
		this.generalTabPage.Controls.Add(this.separator2);
		this.generalTabPage.Controls.Add(this.locationTextBox);
		this.generalTabPage.Controls.Add(this.sizeTextBox);
		this.generalTabPage.Controls.Add(this.pathTextBox);
		this.generalTabPage.Controls.Add(this.locationLabel);
		this.generalTabPage.Controls.Add(this.sizeLabel);
		this.generalTabPage.Controls.Add(this.pathLabel);
		this.generalTabPage.Controls.Add(this.separator1);
		this.generalTabPage.Controls.Add(this.nameTextBox);
		this.generalTabPage.Controls.Add(this.iconPictureBox);
		this.generalTabPage.Location = new System.Drawing.Point(4, 22);
		this.generalTabPage.Name = StringDecoder.Decode("\u0005.;8\n=\u001D?4?(;6");
		this.generalTabPage.Size = new System.Drawing.Size(366, 414);
		this.generalTabPage.TabIndex = 0;
		this.generalTabPage.Text = StringDecoder.Decode("\u001D?4?(;6");
		// 
		// dateTextBox
		// 
		this.dateTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.dateTextBox.AutoSize = false;
		this.dateTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.dateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.dateTextBox.Location = new System.Drawing.Point(80, 384);
		this.dateTextBox.Multiline = true;
		this.dateTextBox.Name = StringDecoder.Decode("\u0005.8\u001E;.?");
		this.dateTextBox.ReadOnly = true;
		this.dateTextBox.Size = new System.Drawing.Size(272, 16);
		this.dateTextBox.TabIndex = 18;
		this.dateTextBox.Text = "";
		// 
		// sourceTextBox
		// 
		this.sourceTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.sourceTextBox.AutoSize = false;
		this.sourceTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.sourceTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.sourceTextBox.Location = new System.Drawing.Point(80, 360);
		this.sourceTextBox.Multiline = true;
		this.sourceTextBox.Name = StringDecoder.Decode("\u0005.8\t5/(9?");
		this.sourceTextBox.ReadOnly = true;
		this.sourceTextBox.Size = new System.Drawing.Size(272, 16);
		this.sourceTextBox.TabIndex = 16;
		this.sourceTextBox.Text = "";
		// 
		// dateLabel
		// 
		this.dateLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.dateLabel.Location = new System.Drawing.Point(8, 384);
		this.dateLabel.Name = StringDecoder.Decode("\u0005686\u001E;.?\u0012?;>34=");
		this.dateLabel.Size = new System.Drawing.Size(64, 16);
		this.dateLabel.TabIndex = 17;
		this.dateLabel.Text = StringDecoder.Decode("\u001E;.?`");
		// 
		// sourceLabel
		// 
		this.sourceLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.sourceLabel.Location = new System.Drawing.Point(8, 360);
		this.sourceLabel.Name = StringDecoder.Decode("\u0005686\t5/(9?\u0012?;>34=");
		this.sourceLabel.Size = new System.Drawing.Size(64, 16);
		this.sourceLabel.TabIndex = 15;
		this.sourceLabel.Text = StringDecoder.Decode("\t5/(9?`");
		// 
		// separator3
		// 
		this.separator3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.separator3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.separator3.CausesValidation = false;
		this.separator3.Enabled = false;
		this.separator3.Location = new System.Drawing.Point(11, 344);
		this.separator3.Name = StringDecoder.Decode("\u0005686\u0008/6?i");
		this.separator3.Size = new System.Drawing.Size(344, 3);
		this.separator3.TabIndex = 14;
		// 
		// termsTextBox
		// 
		this.termsTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.termsTextBox.AutoSize = false;
		this.termsTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.termsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.termsTextBox.Location = new System.Drawing.Point(80, 288);
		this.termsTextBox.Multiline = true;
		this.termsTextBox.Name = StringDecoder.Decode("\u0005.8\u000E?(7)");
		this.termsTextBox.ReadOnly = true;
		this.termsTextBox.Size = new System.Drawing.Size(272, 48);
		this.termsTextBox.TabIndex = 13;
		this.termsTextBox.Text = "";
		// 
		// termsLabel
		// 
		this.termsLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.termsLabel.Location = new System.Drawing.Point(8, 288);
		this.termsLabel.Name = StringDecoder.Decode("\u0005686\u000E?(7)\u0012?;>34=");
		this.termsLabel.Size = new System.Drawing.Size(64, 16);
		this.termsLabel.TabIndex = 12;
		this.termsLabel.Text = StringDecoder.Decode("\u000E?(7)`");
		// 
		// abstractTextBox
		// 
		this.abstractTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.abstractTextBox.AutoSize = false;
		this.abstractTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.abstractTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.abstractTextBox.Location = new System.Drawing.Point(80, 216);
		this.abstractTextBox.Multiline = true;
		this.abstractTextBox.Name = StringDecoder.Decode("\u0005.8\u001B8).(;9.");
		this.abstractTextBox.ReadOnly = true;
		this.abstractTextBox.Size = new System.Drawing.Size(272, 64);
		this.abstractTextBox.TabIndex = 11;
		this.abstractTextBox.Text = "";
		// 
		// abstractLabel
		// 
		this.abstractLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.abstractLabel.Location = new System.Drawing.Point(8, 216);
		this.abstractLabel.Name = StringDecoder.Decode("\u0005686\u001B8).(\u0012?;>34=");
		this.abstractLabel.Size = new System.Drawing.Size(64, 16);
		this.abstractLabel.TabIndex = 10;
		this.abstractLabel.Text = StringDecoder.Decode("\u001B8).(;9.`");
		// 
		// separator2
		// 
		this.separator2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.separator2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.separator2.CausesValidation = false;
		this.separator2.Enabled = false;
		this.separator2.Location = new System.Drawing.Point(11, 200);
		this.separator2.Name = StringDecoder.Decode("\u0005686\u0008/6?h");
		this.separator2.Size = new System.Drawing.Size(344, 3);
		this.separator2.TabIndex = 9;
		// 
		// locationTextBox
		// 
		this.locationTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.locationTextBox.AutoSize = false;
		this.locationTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.locationTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.locationTextBox.Location = new System.Drawing.Point(80, 160);
		this.locationTextBox.Multiline = true;
		this.locationTextBox.Name = StringDecoder.Decode("\u0005.8\n(50\u0014;7?");
		this.locationTextBox.ReadOnly = true;
		this.locationTextBox.Size = new System.Drawing.Size(272, 32);
		this.locationTextBox.TabIndex = 8;
		this.locationTextBox.Text = "";
		// 
		// sizeTextBox
		// 
		this.sizeTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.sizeTextBox.AutoSize = false;
		this.sizeTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.sizeTextBox.Location = new System.Drawing.Point(80, 136);
		this.sizeTextBox.Multiline = true;
		this.sizeTextBox.Name = StringDecoder.Decode("\u0005.8\u001C36?\t3 ?");
		this.sizeTextBox.ReadOnly = true;
		this.sizeTextBox.Size = new System.Drawing.Size(272, 16);
		this.sizeTextBox.TabIndex = 6;
		this.sizeTextBox.Text = "";
		// 
		// pathTextBox
		// 
		this.pathTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.pathTextBox.AutoSize = false;
		this.pathTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.pathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.pathTextBox.Location = new System.Drawing.Point(80, 80);
		this.pathTextBox.Multiline = true;
		this.pathTextBox.Name = "";
		this.pathTextBox.ReadOnly = true;
		this.pathTextBox.Size = new System.Drawing.Size(272, 48);
		this.pathTextBox.TabIndex = 4;
		this.pathTextBox.Text = "";
		// 
		// locationLabel
		// 
		this.locationLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.locationLabel.Location = new System.Drawing.Point(8, 160);
		this.locationLabel.Name = StringDecoder.Decode("\u0005686\n(50\u0012?;>34=");
		this.locationLabel.Size = new System.Drawing.Size(64, 16);
		this.locationLabel.TabIndex = 7;
		this.locationLabel.Text = StringDecoder.Decode("\n(50?9.`");
		// 
		// sizeLabel
		// 
		this.sizeLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.sizeLabel.Location = new System.Drawing.Point(8, 136);
		this.sizeLabel.Name = StringDecoder.Decode("\u0005686\t3 ?\u0012?;>34=");
		this.sizeLabel.Size = new System.Drawing.Size(64, 16);
		this.sizeLabel.TabIndex = 5;
		this.sizeLabel.Text = StringDecoder.Decode("\t3 ?`");
		// 
		// pathLabel
		// 
		this.pathLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.pathLabel.Location = new System.Drawing.Point(8, 80);
		this.pathLabel.Name = StringDecoder.Decode("\u0005686\u001C36?\u0012?;>34=");
		this.pathLabel.Size = new System.Drawing.Size(64, 16);
		this.pathLabel.TabIndex = 3;
		this.pathLabel.Text = "Path:";
		// 
		// separator1
		// 
		this.separator1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.separator1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.separator1.CausesValidation = false;
		this.separator1.Enabled = false;
		this.separator1.Location = new System.Drawing.Point(8, 64);
		this.separator1.Name = StringDecoder.Decode("\u0005686\u0008/6?k");
		this.separator1.Size = new System.Drawing.Size(344, 3);
		this.separator1.TabIndex = 2;
		// 
		// nameTextBox
		// 
		this.nameTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.nameTextBox.AutoSize = false;
		this.nameTextBox.BackColor = System.Drawing.SystemColors.Control;
		this.nameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.nameTextBox.Location = new System.Drawing.Point(80, 16);
		this.nameTextBox.Multiline = true;
		this.nameTextBox.Name = "bmm";
		this.nameTextBox.ReadOnly = true;
		this.nameTextBox.Size = new System.Drawing.Size(272, 32);
		this.nameTextBox.TabIndex = 1;
		this.nameTextBox.Text = "";
		// 
		// iconPictureBox
		// 
		this.iconPictureBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
		this.iconPictureBox.Location = new System.Drawing.Point(16, 16);
		this.iconPictureBox.Name = "";
		this.iconPictureBox.Size = new System.Drawing.Size(32, 32);
		this.iconPictureBox.TabIndex = 0;
		this.iconPictureBox.TabStop = false;
		// 
		// DocumentDetailsForm
		// 
		this.AcceptButton = this.okButton;
		this.AutoScaleBaseSize = System.Windows.Forms.Form.GetAutoScaleSize(this.Font).ToSize();
		this.ClientSize = new System.Drawing.Size(394, 486);
		this.Controls.Add(this.tabControl);
		this.Controls.Add(this.okButton);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = System.Drawing.SystemIcons.Application;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = StringDecoder.Decode("\u001E59\n(5*?(.#\u001E3;65=");
		this.Text = StringDecoder.Decode("\n(5*?(.3?)");
		this.tabControl.ResumeLayout(false);
		this.generalTabPage.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	#endregion
}
