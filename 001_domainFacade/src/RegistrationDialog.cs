using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the serial number to activate.
/// </summary>
public class RegistrationDialog : Form, IRegistrationDialog
{
	private Label serialNumberLabel;
	private TextBox serialNumberTextBox;
	private Button okButton;
	private Button cancelButton;

	public RegistrationDialog()
	{
		InitializeComponent();
	}

	/// <summary>
	/// The serial number as typed.
	/// </summary>
	public string SerialNumber
	{
		get
		{
			return serialNumberTextBox.Text;
		}
		set
		{
			serialNumberTextBox.Text = value;
		}
	}

	private void InitializeComponent()
	{
		serialNumberLabel = new Label();
		serialNumberTextBox = new TextBox();
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();

		serialNumberLabel.Location = new Point(16, 16);
		serialNumberLabel.Size = new Size(328, 16);
		serialNumberLabel.Text = "Type the serial number of your licence:";

		serialNumberTextBox.Location = new Point(16, 36);
		serialNumberTextBox.Size = new Size(328, 20);
		serialNumberTextBox.TabIndex = 0;

		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(188, 72);
		okButton.Size = new Size(75, 24);
		okButton.TabIndex = 1;
		okButton.Text = "&Activate";

		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(269, 72);
		cancelButton.Size = new Size(75, 24);
		cancelButton.TabIndex = 2;
		cancelButton.Text = "Cancel";

		AcceptButton = okButton;
		CancelButton = cancelButton;
		ClientSize = new Size(360, 110);
		Controls.Add(serialNumberLabel);
		Controls.Add(serialNumberTextBox);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Activate licence";
		ResumeLayout(false);
	}
}
