using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

  public class InfoDialog : Form
	{
    
		private Label productLabel;
		private Label copyrightLabel;
		private RichTextBox licenseTextBox;
		private Button okButton;
    private IContainer components = null;
    
    public InfoDialog(string title, string product, string copyright, string licenseDescription)
		{
			InitializeComponent();
			
			FormStyler.ApplyFlatStyle(this);
			
			// This runs after InitializeComponent, so these values replace the text it set.
			this.Text = title;
			productLabel.Text = product;
			this.copyrightLabel.Text = copyright;
			licenseTextBox.Text = licenseDescription;
		}

    protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
        if (components != null)
				{
          components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    
    private void InitializeComponent()
		{
			this.productLabel = new System.Windows.Forms.Label();
			this.copyrightLabel = new System.Windows.Forms.Label();
			this.licenseTextBox = new System.Windows.Forms.RichTextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.productLabel.Location = new System.Drawing.Point(16, 24);
      this.productLabel.Name = StringDecoder.Decode("\u0005639?4)?\u0016;8?6");
			this.productLabel.Size = new System.Drawing.Size(472, 16);
			this.productLabel.TabIndex = 0;

      this.copyrightLabel.Location = new System.Drawing.Point(16, 40);
      this.copyrightLabel.Name = StringDecoder.Decode("\u000595*#(3=2.\u0016;8?6");
			this.copyrightLabel.Size = new System.Drawing.Size(472, 24);
			this.copyrightLabel.TabIndex = 1;

			this.licenseTextBox.Location = new System.Drawing.Point(16, 72);
      this.licenseTextBox.Name = StringDecoder.Decode("\u0005639?4)?\u000E?\".\u00185\"");
            this.licenseTextBox.ReadOnly = true;
			this.licenseTextBox.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.licenseTextBox.Size = new System.Drawing.Size(464, 136);
			this.licenseTextBox.TabIndex = 2;
			this.licenseTextBox.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(213, 224);
      this.okButton.Name = StringDecoder.Decode("\u000551\u0018/..54");
			this.okButton.Size = new System.Drawing.Size(72, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = StringDecoder.Decode("\u0015\u0011");

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(498, 266);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.licenseTextBox);
			this.Controls.Add(this.copyrightLabel);
			this.Controls.Add(this.productLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
      this.Name = StringDecoder.Decode("\u001639?4)?\u001E3;65=");
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
  
  }
  
  public class LicenseDialog : InfoDialog
	{
		public LicenseDialog() : base(StringDecoder.Decode("鍾方刂凓"), StringDecoder.Decode("aware 2008 - .NET 2.0\n襲篎齎覆恍\nbrinelor\n\n恀"), StringDecoder.Decode("鍾方刂凓"), StringDecoder.Decode(""))
		{
		}   
	}
