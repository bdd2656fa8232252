using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows a message, under a heading, with an OK button.
/// </summary>
public class MessageDialog : Form
{
	private Label headingLabel;
	private TextBox messageBox;
	private Button okButton;

	public MessageDialog(string text, string caption)
	{
		InitializeComponent();
		SetMessage(text);
		Text = caption;
	}

	/// <summary>
	/// Sets the message.
	/// </summary>
	public void SetMessage(string text)
	{
		messageBox.Text = text;
	}

	/// <summary>
	/// Sets the heading above the message.
	/// </summary>
	public void SetHeading(string heading)
	{
		headingLabel.Text = heading;
	}

	private void InitializeComponent()
	{
		headingLabel = new Label();
		messageBox = new TextBox();
		okButton = new Button();
		SuspendLayout();

		headingLabel.Dock = DockStyle.Top;
		headingLabel.Height = 24;
		headingLabel.Font = new Font(Font, FontStyle.Bold);

		messageBox.Dock = DockStyle.Fill;
		messageBox.Multiline = true;
		messageBox.ReadOnly = true;
		messageBox.ScrollBars = ScrollBars.Vertical;
		messageBox.BorderStyle = BorderStyle.None;

		okButton.Text = "OK";
		okButton.DialogResult = DialogResult.OK;
		okButton.Dock = DockStyle.Bottom;

		AcceptButton = okButton;
		messageBox.TabStop = false;
		CancelButton = okButton;
		ClientSize = new Size(400, 180);
		Controls.Add(messageBox);
		Controls.Add(okButton);
		Controls.Add(headingLabel);
		FormBorderStyle = FormBorderStyle.Sizable;
		MinimizeBox = false;
		MaximizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ResumeLayout(false);
	}
}
