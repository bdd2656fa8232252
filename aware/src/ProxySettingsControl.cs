using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using com.renbeNor.aware.connectivity;

using cNetConnection = com.renbeNor.aware.connectivity.Connections;
using ProxyServerTypes = com.renbeNor.aware.connectivity.Connections.ProxyServerTypes;

//-------------------------------------------------------------------------
/// <summary>
/// A control for configuring the proxy server settings.
/// </summary>
public class ProxySettingsControl 
    : UserControl
{
    #region Constructors

    /// <summary>
    /// Constructor for the proxy settings control.
    /// </summary>
    public ProxySettingsControl()
    { 
        InitializeComponent();
    }
    #endregion

    #region Instance members

    /// <summary>
    /// Applies the proxy settings entered in the panel
    /// </summary>
    public void ApplySettings()
    {    
        switch (ProxyServerType)
        {   
            case ProxyServerTypes.CONNECTION_TYPE_UNDEFINED:
            case ProxyServerTypes.CONNECTION_TYPE_NONE:
                cNetConnection.Instance.UseProxyNone();
                break;
        
            case ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP:
                string proxyPortNo = m_serverPortInputBox.Text.Trim();
                string proxyAddress = m_serverAddressInputBox.Text.Trim();

                if (proxyAddress == string.Empty)
                    throw new CategorizedException("");

                if (proxyPortNo != string.Empty)
                {
                    try
                    {
                        int portNo = System.Convert.ToInt32(proxyPortNo);
                        cNetConnection.Instance.UseProxyManualHttp(proxyAddress, portNo);
                    }
                    catch (OverflowException)
                    {
                    }
                    catch (FormatException)
                    {
                    }
                }
                else
                {
                    cNetConnection.Instance.UseProxyManualHttp(proxyAddress);
                }
                break;

            case ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC:
                // Check to see that pac-file address is non-null.
                string pacUrl = m_pacFileInputBox.Text.Trim();
                if (pacUrl == string.Empty)
                    throw new CategorizedException("");

                cNetConnection.Instance.UseProxyPacUrl(
                    pacUrl,
                    StringDecoder.Decode("\u001B-;(?\t?;(92"));

                break;

            default:
                throw new ValidationException("");
        }
    }
    #endregion

    #region Helper methods
    /// <summary>
    /// Destructor of the class
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Synchronize with the current setting.
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected override void OnLoad(System.EventArgs e)
    {
        base.OnLoad (e);
        
        SyncWithCurrentNetSettings();
    }
    #endregion

    #region Source generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        m_noProxyRadioButton = new RadioButton();
        m_manualProxyRadioButton = new RadioButton();
        m_serverAddress = new Label();
        m_portLabel = new Label();
        m_serverAddressInputBox = new TextBox();
        m_serverPortInputBox = new TextBox();
        m_autoProxyRadioButton = new RadioButton();
        m_pacLabel = new Label();
        m_pacFileInputBox = new TextBox();
    
        SuspendLayout();
        // 
        // _noProxyRadioButton
        // 
        m_noProxyRadioButton.Location = new System.Drawing.Point(18, 18);
        m_noProxyRadioButton.Name = StringDecoder.Decode("\u00055*.\n(5\"#\u001454?");
        m_noProxyRadioButton.Size = new System.Drawing.Size(254, 24);
        m_noProxyRadioButton.TabIndex = 0;
        m_noProxyRadioButton.Text = "";
        // 
        // _manualProxyRadioButton
        // 
        m_manualProxyRadioButton.Location = new System.Drawing.Point(18, 64);
        m_manualProxyRadioButton.Name = StringDecoder.Decode("\u00055*.\n(5\"#\u0017;4/;6\u0012..*");
        m_manualProxyRadioButton.Size = new System.Drawing.Size(254, 24);
        m_manualProxyRadioButton.TabIndex = 1;
        m_manualProxyRadioButton.Text = "";
        // 
        // _serverAddress
        // 
        m_serverAddress.Location = new System.Drawing.Point(32, 96);
        m_serverAddress.Name = StringDecoder.Decode("\u0005;>>\u0016;8?6");
        m_serverAddress.Size = new System.Drawing.Size(65, 23);
        m_serverAddress.TabIndex = 2;
        m_serverAddress.Text = "";
        m_serverAddress.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _portLabel
        // 
        m_portLabel.Location = new System.Drawing.Point(32, 128);
        m_portLabel.Name = StringDecoder.Decode("\u0005*5(.\u0016;8?6");
        m_portLabel.Size = new System.Drawing.Size(65, 23);
        m_portLabel.TabIndex = 4;
        m_portLabel.Text = StringDecoder.Decode("\n|5(.z`");
        m_portLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _serverAddressInputBox
        // 
        m_serverAddressInputBox.Location = new System.Drawing.Point(104, 96);
        m_serverAddressInputBox.Name = "";
        m_serverAddressInputBox.Size = new System.Drawing.Size(224, 20);
        m_serverAddressInputBox.TabIndex = 3;
        m_serverAddressInputBox.Text = "";
        // 
        // _serverPortInputBox
        // 
        m_serverPortInputBox.Location = new System.Drawing.Point(104, 128);
        m_serverPortInputBox.Name = "";
        m_serverPortInputBox.Size = new System.Drawing.Size(48, 20);
        m_serverPortInputBox.TabIndex = 5;
        m_serverPortInputBox.Text = "";
        m_serverPortInputBox.WordWrap = false;
        // 
        // _autoProxyRadioButton
        // 
        m_autoProxyRadioButton.Location = new System.Drawing.Point(18, 168);
        m_autoProxyRadioButton.Name = StringDecoder.Decode("\u00055*.\n(5\"#\u001B/.5\n;9");
        m_autoProxyRadioButton.Size = new System.Drawing.Size(278, 24);
        m_autoProxyRadioButton.TabIndex = 6;
        m_autoProxyRadioButton.TabStop = true;
        m_autoProxyRadioButton.Text = "";
        // 
        // _pacLabel
        // 
        m_pacLabel.Location = new System.Drawing.Point(32, 200);
        m_pacLabel.Name = "";
        m_pacLabel.Size = new System.Drawing.Size(65, 23);
        m_pacLabel.TabIndex = 7;
        m_pacLabel.Text = "";
        m_pacLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _pacFileInputBox
        // 
        m_pacFileInputBox.Location = new System.Drawing.Point(104, 200);
        m_pacFileInputBox.Name = "";
        m_pacFileInputBox.Size = new System.Drawing.Size(224, 20);
        m_pacFileInputBox.TabIndex = 8;
        m_pacFileInputBox.Text = "";
        m_pacFileInputBox.WordWrap = false;
        // 
        // ProxySettingsControl
        // 
        this.Controls.Add(m_pacFileInputBox);
        this.Controls.Add(m_pacLabel);
        this.Controls.Add(m_autoProxyRadioButton);
        this.Controls.Add(m_serverPortInputBox);
        this.Controls.Add(m_serverAddressInputBox);
        this.Controls.Add(m_portLabel);
        this.Controls.Add(m_serverAddress);
        this.Controls.Add(m_manualProxyRadioButton);
        this.Controls.Add(m_noProxyRadioButton);
        this.Name = StringDecoder.Decode("\n(5\"#\t?..34=)\n;4?6");
        this.Size = new System.Drawing.Size(360, 240);
        ResumeLayout(false);

        // Register event handlers
        m_noProxyRadioButton.Click 
            += new System.EventHandler(OnNoProxyRadioBoxClicked);
        m_manualProxyRadioButton.Click 
            += new System.EventHandler(OnManualProxyRadioBoxClicked);
        m_autoProxyRadioButton.Click 
            += new System.EventHandler(OnAutoProxyRadioBoxClicked);

        m_serverPortInputBox.KeyPress
            += new KeyPressEventHandler(RestrictDigitInput);
    }

    private void OnNoProxyRadioBoxClicked(object sender, System.EventArgs e)
    {
        EnableTextBoxes(ProxyServerTypes.CONNECTION_TYPE_NONE);
    }

    private void OnManualProxyRadioBoxClicked(object sender, System.EventArgs e)
    {
        EnableTextBoxes(ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP);
    }

    private void OnAutoProxyRadioBoxClicked(object sender, System.EventArgs e)
    {
        EnableTextBoxes(ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC);
    }

    /// <summary>
    /// Enable corresponding text field according to proxy server setting.
    /// </summary>
    /// <param name="type">The selected proxy server type</param>
    private void EnableTextBoxes(ProxyServerTypes type)
    {
        m_serverAddressInputBox.Enabled = false;
        m_serverPortInputBox.Enabled = false;
        m_pacFileInputBox.Enabled = false;

        switch(type)
        {
            case ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP:
                m_serverAddressInputBox.Enabled = true;
                m_serverPortInputBox.Enabled    = true;
                break;
            case ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC:
                m_pacFileInputBox.Enabled       = true;
                break;
        }
    }
    #endregion


    /// <summary>
    /// Synchronize with the current setting.
    /// </summary>
    private void SyncWithCurrentNetSettings()
    {    
        // Synchronize the
        // configuration settings
        cNetConnection netConnection = cNetConnection.Instance;
        ProxyServerTypes proxyServerType = netConnection.ProxyServerType;
        
        switch (proxyServerType)
        {
            case ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP:
                System.Net.WebProxy activeManualSetting 
                    = (System.Net.WebProxy)netConnection.ProxyServerInfo;

                m_serverAddressInputBox.Text 
                    = activeManualSetting.Address.Host;

                m_serverPortInputBox.Text 
                    = System.Convert.ToString(activeManualSetting.Address.Port);

                m_manualProxyRadioButton.Checked = true;
                break;

            case ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC:
                m_pacFileInputBox.Text = (string)netConnection.ProxyServerInfo;
                m_autoProxyRadioButton.Checked = true;
                break;

            default:
                m_noProxyRadioButton.Checked = true;
                break;
        }
        EnableTextBoxes(proxyServerType);
    }

    /// <summary>
    /// Restrict digit input
    /// </summary>
    /// <param name="sender">Input object</param>
    /// <param name="e">Keyboard event args</param>
    private void RestrictDigitInput(object sender, KeyPressEventArgs e)
    {
        if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8) 
        {
            e.Handled = true;
        }
    }
    
    #region Instance variables

    /// <summary>
    /// Radio button for no proxy setting.
    /// </summary>
    private System.Windows.Forms.RadioButton m_noProxyRadioButton;
    /// <summary>
    /// Radio button for manual proxy setting.
    /// </summary>
    private System.Windows.Forms.RadioButton m_manualProxyRadioButton;
    /// <summary>
    /// Server address label.
    /// </summary>
    private System.Windows.Forms.Label m_serverAddress;
    /// <summary>
    /// Port address label.
    /// </summary>
    private System.Windows.Forms.Label m_portLabel;
    /// <summary>
    /// Proxy server address inputbox (i.e. 192.168.0.2).
    /// </summary>
    private System.Windows.Forms.TextBox m_serverAddressInputBox;
    /// <summary>
    /// Proxy port no input box (i.e. 80).
    /// </summary>
    private System.Windows.Forms.TextBox m_serverPortInputBox;
    /// <summary>
    /// Radio button for auto proxy setting.
    /// </summary>
    private System.Windows.Forms.RadioButton m_autoProxyRadioButton;
    /// <summary>
    /// Pac file setting label..
    /// </summary>
    private System.Windows.Forms.Label m_pacLabel;
    /// <summary>
    /// Pac file address inputbox.
    /// </summary>
    private System.Windows.Forms.TextBox m_pacFileInputBox;        
    /// <summary>
    /// Designer components.
    /// </summary>
    private System.ComponentModel.Container components = null;
    #endregion

    /// <summary>
    /// Returns selected proxy server type.
    /// </summary>
    /// <returns>
    /// Proxy server type.
    /// </returns>
    private ProxyServerTypes ProxyServerType
    {
        get
        {
            ProxyServerTypes proxyType = ProxyServerTypes.CONNECTION_TYPE_UNDEFINED;

            if (m_noProxyRadioButton.Checked)
            {
                proxyType = ProxyServerTypes.CONNECTION_TYPE_NONE;
            }
            else if (m_manualProxyRadioButton.Checked)
            {
                proxyType = ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP;
            }
            else if (m_autoProxyRadioButton.Checked)
            {
                proxyType = ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC;
            }
            return proxyType;
        }
    }
}
