using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The options dialog of the Tools menu: the proxy settings. OK applies them (a refused setting
/// throws with the settings control's own message and the dialog stays open), Cancel leaves the
/// settings as they were. Each showing starts from the settings in force.
/// </summary>
public class OptionsDialog2 : Form
{
	private ProxySettingsControl proxySettings;
	private Button okButton;
	private Button cancelButton;

	public OptionsDialog2()
	{
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();

		okButton.Location = new Point(184, 248);
		okButton.Size = new Size(80, 24);
		okButton.TabIndex = 1;
		okButton.Text = "OK";
		okButton.Click += new EventHandler(OnOk);

		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(272, 248);
		cancelButton.Size = new Size(80, 24);
		cancelButton.TabIndex = 2;
		cancelButton.Text = "Cancel";

		AcceptButton = okButton;
		CancelButton = cancelButton;
		ClientSize = new Size(360, 284);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Options";
		PlaceProxySettings();
		ResumeLayout(false);
	}

	/// <summary>
	/// Puts in a fresh settings control, which shows the settings in force when it loads.
	/// </summary>
	private void PlaceProxySettings()
	{
		if (proxySettings != null)
		{
			Controls.Remove(proxySettings);
			proxySettings.Dispose();
		}
		proxySettings = new ProxySettingsControl();
		proxySettings.Location = new Point(0, 0);
		proxySettings.TabIndex = 0;
		Controls.Add(proxySettings);
	}

	private void OnOk(object sender, EventArgs e)
	{
		proxySettings.ApplySettings();
		DialogResult = DialogResult.OK;
	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		PlaceProxySettings();
	}
}
