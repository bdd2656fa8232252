/*
 * Shows an about dialog. The constructor builds the controls through InitializeComponent, then
 * fills the version and runtime labels, a two-column list with one row per entry from
 * CacheService.GetAllEntries, and the user, company and serial labels from
 * LicenseManager.Instance(). Two link labels each open a modal dialog that is disposed when it
 * closes. FormStyler.ApplyFlatStyle runs last, after every control exists.
 */
using com.renbeNor.aware.domainFacade;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

public class AboutForm : Form
{
    private PictureBox logoPictureBox;
    private Label userLabel;
    private Label companyLabel;
    private Label versionLabel;
    private ColumnFillListView sourcesListView;
    private Label titleLabel;
    private Label descriptionLabel;
    private Label registrationLabel;
    private Button okButton;
    private Label runtimeVersionLabel;
    private Label runtimeLabel;
    private Label noticeLabel;
    private LinkLabel licenseLinkLabel;
    private Label licenseVersionLabel;
    private Label softwareNoticeLabel;
    private LinkLabel resourcesLinkLabel;
    private Label resourcesVersionLabel;
    private Label resourcesNoticeLabel;
    private Label serialLabel;
    private System.ComponentModel.Container components = null;
    public AboutForm(CacheService searchSourcesFacade)
    {
        // Must come first, because every later line writes into controls that InitializeComponent
        // creates.
        InitializeComponent();
        versionLabel.Text = EnvironmentFacade.AwareVersion.ToString();
        runtimeVersionLabel.Text = StringDecoder.Decode("\u000C?()354z") + Environment.Version.ToString();
        ColumnHeader column = new ColumnHeader();
        column.Text = StringDecoder.Decode("\u001F4=34?");
        // The first column takes whatever width the last column leaves, so for a 216-pixel list
        // and a LastColumnWidth of 60 it gets 156.
        column.Width = sourcesListView.Width - sourcesListView.LastColumnWidth;
        sourcesListView.Columns.Add(column);
        column = new ColumnHeader();
        column.Text = StringDecoder.Decode("\u000C?()354");
        column.Width = sourcesListView.LastColumnWidth;
        sourcesListView.Columns.Add(column);
        IDictionary entries = searchSourcesFacade.GetAllEntries();
        // Each entry becomes one row, with the key in the first column and the value in the
        // second; a null key or value would throw on ToString.
        foreach (DictionaryEntry entry in entries)
        {
            ListViewItem item = new ListViewItem(entry.Key.ToString());
            item.SubItems.Add(entry.Value.ToString());
            sourcesListView.Items.Add(item);
        }
        userLabel.Text = LicenseManager.Instance().User;
        companyLabel.Text = LicenseManager.Instance().Company;
        serialLabel.Text = LicenseManager.Instance().SerialNumber;
        Control[] leftAligned = new Control[] { logoPictureBox, runtimeLabel, noticeLabel, licenseLinkLabel, softwareNoticeLabel, resourcesLinkLabel, resourcesNoticeLabel };
        // Keeps each control's Y and pins its left edge to x=15.
        foreach (Control control in leftAligned)
        {
            control.Location = new Point(15, control.Location.Y);
        }
        FormStyler.ApplyFlatStyle(this);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void OnLicenseLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The using block disposes the dialog once the modal ShowDialog call returns.
        using (LicenseDialog dialog = new LicenseDialog())
        {
            dialog.ShowDialog();
        }
    }
    private void OnResourcesLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        using (ResourceLoader dialog = new ResourceLoader())
        {
            dialog.ShowDialog();
        }
    }
    /// <summary>
    /// Layout is suspended while the controls are configured, then resumed without forcing an
    /// immediate layout pass.
    /// </summary>
    private void InitializeComponent()
    {
        titleLabel = new Label();
        logoPictureBox = new PictureBox();
        descriptionLabel = new Label();
        registrationLabel = new Label();
        userLabel = new Label();
        companyLabel = new Label();
        versionLabel = new Label();
        sourcesListView = new ColumnFillListView();
        okButton = new Button();
        runtimeVersionLabel = new Label();
        runtimeLabel = new Label();
        noticeLabel = new Label();
        licenseLinkLabel = new LinkLabel();
        licenseVersionLabel = new Label();
        softwareNoticeLabel = new Label();
        resourcesLinkLabel = new LinkLabel();
        resourcesVersionLabel = new Label();
        resourcesNoticeLabel = new Label();
        serialLabel = new Label();
        SuspendLayout();

        titleLabel.Location = new Point(119, 16);
        titleLabel.Name = StringDecoder.Decode("\u0005,?()354\u000E3.6?\u0016;8?6");
        titleLabel.Size = new Size(95, 16);
        titleLabel.TabIndex = 0;
        titleLabel.Text = StringDecoder.Decode("\u001B-;(?z\u000C?()354");

        // the logo is looked up by a hidden name: a blank placeholder stands in its place
        logoPictureBox.Image = new Bitmap(48, 48);
        logoPictureBox.Location = new Point(15, 16);
        logoPictureBox.Name = StringDecoder.Decode("*39./(?\u00185\"k");
        logoPictureBox.Size = new Size(48, 48);
        logoPictureBox.TabIndex = 1;
        logoPictureBox.TabStop = false;

        descriptionLabel.Location = new Point(119, 152);
        descriptionLabel.Name = StringDecoder.Decode("\u000595*#(3=2.\u0016;8?6");
        descriptionLabel.Size = new Size(216, 16);
        descriptionLabel.TabIndex = 4;
        descriptionLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎บ㹐ꁒଔẖ≘");

        registrationLabel.Location = new Point(119, 176);
        registrationLabel.Name = StringDecoder.Decode("\u0005(?=3).(;.354\u0016;8?6");
        registrationLabel.Size = new Size(216, 16);
        registrationLabel.TabIndex = 5;
        registrationLabel.Text = StringDecoder.Decode("\u000E23)z*(5>/9.z3)z(?=3).?(?>z.5`");

        userLabel.Location = new Point(128, 192);
        userLabel.Name = StringDecoder.Decode("\u0005/)?(\u0016;8?6");
        userLabel.Size = new Size(320, 16);
        userLabel.TabIndex = 6;
        userLabel.Text = StringDecoder.Decode("\u0008?=3).?(?>z\u000F)?(");

        companyLabel.Location = new Point(128, 224);
        companyLabel.Name = StringDecoder.Decode("\u0005957*;4#\u0016;8?6");
        companyLabel.Size = new Size(320, 16);
        companyLabel.TabIndex = 7;
        companyLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜㽞慠ᨢ㶤");

        versionLabel.Location = new Point(225, 16);
        versionLabel.Name = StringDecoder.Decode("\u0005,?()354\u0016;8?6");
        versionLabel.Size = new Size(120, 16);
        versionLabel.TabIndex = 8;
        versionLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        sourcesListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        sourcesListView.Location = new Point(119, 40);
        sourcesListView.Name = StringDecoder.Decode("\u0005?4=34?\u00163).");
        sourcesListView.Size = new Size(216, 96);
        sourcesListView.TabIndex = 11;
        sourcesListView.View = View.Details;

        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(191, 248);
        okButton.Name = StringDecoder.Decode("\u000551\u0018/..54");
        okButton.Size = new Size(72, 24);
        okButton.TabIndex = 12;
        okButton.Text = StringDecoder.Decode("\u0015\u0011");

        runtimeVersionLabel.Location = new Point(180, 288);
        runtimeVersionLabel.Name = StringDecoder.Decode("\u00054?.\u000C?()354\u0014/7\u0016;8?6");
        runtimeVersionLabel.Size = new Size(152, 16);
        runtimeVersionLabel.TabIndex = 14;
        runtimeVersionLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        runtimeLabel.Location = new Point(15, 288);
        runtimeLabel.Name = StringDecoder.Decode("\u00054?.\u000C?()354\u0016;8?6");
        runtimeLabel.Size = new Size(167, 16);
        runtimeLabel.TabIndex = 13;
        runtimeLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜㞠悢腤◦♨ⲪⲬⲮư踲㶴");

        noticeLabel.Location = new Point(15, 304);
        noticeLabel.Name = StringDecoder.Decode("\u00057)\u00195*#(3=2.");
        noticeLabel.Size = new Size(430, 16);
        noticeLabel.TabIndex = 15;
        noticeLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        licenseLinkLabel.Location = new Point(15, 328);
        licenseLinkLabel.Name = StringDecoder.Decode("\u0005;*;92?\u001639?4)?\u0016341");
        licenseLinkLabel.Size = new Size(190, 16);
        licenseLinkLabel.TabIndex = 16;
        licenseLinkLabel.TabStop = true;
        licenseLinkLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");
        licenseLinkLabel.LinkClicked += OnLicenseLinkClicked;
        licenseVersionLabel.Location = new Point(199, 328);
        licenseVersionLabel.Name = StringDecoder.Decode("\u0005;*;92?\u001639?4)?\u000C?()354");
        licenseVersionLabel.Size = new Size(140, 16);
        licenseVersionLabel.TabIndex = 17;
        licenseVersionLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        softwareNoticeLabel.Location = new Point(15, 344);
        softwareNoticeLabel.Name = StringDecoder.Decode("\u0005;*;92?\t5<.-;(?\u00195*#(3=2.");
        softwareNoticeLabel.Size = new Size(430, 16);
        softwareNoticeLabel.TabIndex = 18;
        softwareNoticeLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        resourcesLinkLabel.Location = new Point(15, 368);
        resourcesLinkLabel.Name = StringDecoder.Decode("鍄5");
        resourcesLinkLabel.Size = new Size(60, 16);
        resourcesLinkLabel.TabIndex = 19;
        resourcesLinkLabel.TabStop = true;
        resourcesLinkLabel.Text = StringDecoder.Decode("y\03*\u001638");
        resourcesLinkLabel.LinkClicked += OnResourcesLinkClicked;
        resourcesVersionLabel.Location = new Point(70, 368);
        resourcesVersionLabel.Name = StringDecoder.Decode("\u0005 3*\u001638\u000C?()354");
        resourcesVersionLabel.Size = new Size(96, 16);
        resourcesVersionLabel.TabIndex = 20;
        resourcesVersionLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        resourcesNoticeLabel.Location = new Point(15, 384);
        resourcesNoticeLabel.Name = StringDecoder.Decode("\u0005 3*\u001638\u00195*#(3=2.");
        resourcesNoticeLabel.Size = new Size(430, 16);
        resourcesNoticeLabel.TabIndex = 21;
        resourcesNoticeLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");

        serialLabel.Location = new Point(128, 208);
        serialLabel.Name = StringDecoder.Decode("\u0005)?(3;6\u0016;8?6");
        serialLabel.Size = new Size(320, 16);
        serialLabel.TabIndex = 22;
        serialLabel.Text = StringDecoder.Decode("黀怂李而驆蛈㧊⮌⌎̜");
        AutoScaleBaseSize = new Size(5, 13);
        ClientSize = new Size(454, 414);
        Controls.Add(serialLabel);
        Controls.Add(resourcesNoticeLabel);
        Controls.Add(resourcesVersionLabel);
        Controls.Add(resourcesLinkLabel);
        Controls.Add(softwareNoticeLabel);
        Controls.Add(licenseVersionLabel);
        Controls.Add(licenseLinkLabel);
        Controls.Add(noticeLabel);
        Controls.Add(runtimeVersionLabel);
        Controls.Add(runtimeLabel);
        Controls.Add(okButton);
        Controls.Add(sourcesListView);
        Controls.Add(versionLabel);
        Controls.Add(companyLabel);
        Controls.Add(userLabel);
        Controls.Add(registrationLabel);
        Controls.Add(descriptionLabel);
        Controls.Add(logoPictureBox);
        Controls.Add(titleLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        // the icon is looked up by a hidden name: the system's default icon stands in its place
        base.Icon = SystemIcons.Application;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringDecoder.Decode("\u001B85/.\u001E3;65=");
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Hide;
        StartPosition = FormStartPosition.CenterParent;
        Text = StringDecoder.Decode("\u001B85/.z\u001B-;(?");
        ResumeLayout(false);
    }
}
