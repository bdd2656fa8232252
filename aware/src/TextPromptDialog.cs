using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for a line of text.
/// </summary>
public class TextPromptDialog : Form
{
	private Label promptLabel;
	private TextBox answerTextBox;
	private Button okButton;
	private Button cancelButton;

	public TextPromptDialog(string prompt, string caption) : this(prompt, caption, "OK")
	{
	}

	protected TextPromptDialog(string prompt, string caption, string acceptText)
	{
		InitializeComponent();
		FormStyler.ApplyFlatStyle(this);
		promptLabel.Text = prompt;
		okButton.Text = acceptText;
		Text = caption;
	}

	/// <summary>
	/// The text typed, without the blanks around it.
	/// </summary>
	public string Answer
	{
		get
		{
			return answerTextBox.Text.Trim();
		}
		set
		{
			answerTextBox.Text = value;
		}
	}

	private void InitializeComponent()
	{
		promptLabel = new Label();
		answerTextBox = new TextBox();
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();

		promptLabel.Location = new Point(12, 12);
		promptLabel.Size = new Size(296, 16);

		answerTextBox.Location = new Point(12, 34);
		answerTextBox.Size = new Size(296, 20);
		answerTextBox.TabIndex = 0;

		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(152, 68);
		okButton.Size = new Size(75, 24);
		okButton.TabIndex = 1;

		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(233, 68);
		cancelButton.Size = new Size(75, 24);
		cancelButton.TabIndex = 2;
		cancelButton.Text = "Cancel";

		AcceptButton = okButton;
		CancelButton = cancelButton;
		ClientSize = new Size(320, 104);
		Controls.AddRange(new Control[] { promptLabel, answerTextBox, okButton, cancelButton });
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ResumeLayout(false);
	}
}
