/*
 * Shows a fixed-size modal prompt with an image, a bold message and a checkbox. OK logs an entry,
 * opens a help topic and closes the form, while Cancel only closes it. Neither handler records
 * which button was pressed. The only state a caller can read afterwards is ShowAgain, which
 * reflects the checkbox.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Dialog offering to open the help, with a checkbox to not show it again.
/// </summary>
public class OptionsDialog : Form {
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.CheckBox dontShowCheckBox;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Label textLabel;
    private System.Windows.Forms.PictureBox pictureBox;

    public OptionsDialog()
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();

        // Runs after InitializeComponent so that the controls it is applied to already exist.
        FormStyler.ApplyFlatStyle(this);
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
            if (disposing && components != null)
            {
                    components.Dispose();
            }
            base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.Resources.ResourceManager resources =
            new System.Resources.ResourceManager(typeof(OptionsDialog));
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.dontShowCheckBox = new System.Windows.Forms.CheckBox();
        this.pictureBox = new System.Windows.Forms.PictureBox();
        this.textLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();

        //
        // OK
        //
        this.okButton.Location = new System.Drawing.Point(120, 136);
        this.okButton.Name = StringDecoder.Decode("\u00058.4\u0003?)");
        this.okButton.Size = new System.Drawing.Size(70, 24);
        this.okButton.TabIndex = 0;
        this.okButton.Text = StringDecoder.Decode("\u0003?)");
        this.okButton.Click += new System.EventHandler(this.OnOkClick);

        //
        // Cancel
        //
        this.cancelButton.Location = new System.Drawing.Point(200, 136);
        this.cancelButton.Name = StringDecoder.Decode("\u00058.4\u00145");
        this.cancelButton.Size = new System.Drawing.Size(70, 24);
        this.cancelButton.TabIndex = 1;
        this.cancelButton.Text = StringDecoder.Decode("\u00145");
        this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);

        //
        // checkBox
        //
        this.dontShowCheckBox.Location = new System.Drawing.Point(96, 96);
        this.dontShowCheckBox.Name = StringDecoder.Decode("\u000598\u001E54.\t25-\u001B=;34");
        this.dontShowCheckBox.Size = new System.Drawing.Size(200, 24);
        this.dontShowCheckBox.TabIndex = 2;
        this.dontShowCheckBox.Text = StringDecoder.Decode("1267");

        //
        // dialogImage
        //
        this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject(StringDecoder.Decode("1268"))));
        this.pictureBox.Location = new System.Drawing.Point(16, 24);
        this.pictureBox.Name = StringDecoder.Decode("\u0005*39./(?\u00185\"\u001C5(\u0013954");
        this.pictureBox.Size = new System.Drawing.Size(72, 64);
        this.pictureBox.TabIndex = 4;
        this.pictureBox.TabStop = false;

        //
        // dialogText
        //
        this.textLabel.Font = new System.Drawing.Font(StringDecoder.Decode("1270"), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.textLabel.Location = new System.Drawing.Point(96, 24);
        this.textLabel.Name = StringDecoder.Decode("\u00056;8?6");
        this.textLabel.Size = new System.Drawing.Size(152, 48);
        this.textLabel.TabIndex = 5;
        this.textLabel.Text = StringDecoder.Decode("1271");

        //
        // Form
        //
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(290, 175);
        this.Controls.Add(this.textLabel);
        this.Controls.Add(this.pictureBox);
        this.Controls.Add(this.dontShowCheckBox);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringDecoder.Decode("\u0008?;>\u0012?6*\u001E3;65=");
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = StringDecoder.Decode("1262");
        this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Event handler to fire when OK is pressed.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        TraceLogger.GetInstance().LogInfo(StringDecoder.Decode("1263"));

        // Both the help file path and the topic come from AppStrings, and Owner is passed as the
        // parent of the help window.
        System.Windows.Forms.Help.ShowHelp(Owner, AppStrings.StartupFolderPath,
            HelpNavigator.Topic, AppStrings.OptionsHelp);

        Close();
    }

    /// <summary>
    /// Event handler to fire when Cancel is pressed.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Gets whether this dialog should be shown again.
    /// </summary>
    public bool ShowAgain
    {
        // The value is inverted, so true means the box was left unchecked. It reads the live
        // control, so read it after the dialog closes.
        get { return(!dontShowCheckBox.Checked); }
    }
}
