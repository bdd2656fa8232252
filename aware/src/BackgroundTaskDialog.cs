using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Dialog box with a message, shown while running a method on another thread.
/// </summary>
public class BackgroundTaskDialog : Form {
    /// <summary>
    /// The event handler to run on a different thread.
    /// </summary>
    public delegate void WorkAction();

    /// <summary>
    /// Label to show the specified text.
    /// </summary>
    private Label label;

    /// <summary>
    /// Picture box to hold the dialog image.
    /// </summary>
    private PictureBox picture;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Button displayed when we are to show our message, but to not run
    /// any event handler.
    /// </summary>
    private Button cancelButton;

    /// <summary>
    /// The event handler to run on another thread.
    /// </summary>
    private WorkAction task;

    /// <summary>
    /// The event handler to fire when the cancel button is clicked.
    /// </summary>
    private EventHandler cancelHandler;

    /// <summary>
    /// The exception to be thrown on the foreground thread when our
    /// event handler completes with an exception.
    /// </summary>
    private Exception thrownException;

    /// <summary>
    /// Called to indicate that the constructor has been called, and it
    /// is safe to run the event handler.
    /// </summary>
    private ManualResetEvent shownEvent;

    /// <summary>
    /// Constructs an instance of the dialog which does nothing until
    /// RunTask() is called.
    /// </summary>
    public BackgroundTaskDialog()
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();

        FormStyler.ApplyFlatStyle(this);
        shownEvent = new ManualResetEvent(false);
    }

    /// <summary>
    /// Displays this window to the user and runs the specified event
    /// handler on another thread.
    /// </summary>
    /// <param name="ev">The event handler to run</param>
    /// <returns>The value of DialogResult after the window closes.</returns>
    public DialogResult RunTask(WorkAction ev)
    {
        return RunTask(ev, null);
    }

    /// <summary>
    /// Displays this window to the user and runs the specified event
    /// handler on another thread.
    /// </summary>
    /// <param name="ev">The event handler to run</param>
    /// <param name="owner">Object to own this window.</param>
    /// <returns>The value of DialogResult after the window closes.</returns>
    public DialogResult RunTask(WorkAction ev, IWin32Window owner)
    {
        //
        // Parameter validation.
        //
        ValidationException.RequireNonNull(new object[] {ev});

        //
        // Setup.
        //
        task = ev;
        thrownException = null;
        cancelButton.Enabled = true;
        shownEvent.Reset();

        //
        // Create the thread to run on.
        //
        Thread th = new Thread(new ThreadStart(Run));
        th.Name = StringDecoder.Decode("1271");
        th.Priority = ThreadPriority.BelowNormal;

        //
        // Start the thread, display the dialog.
        //
        th.Start();
        DialogResult ret = base.ShowDialog(owner);

        //
        // Wait for the thread to stop, then check for a thrown exception.
        //
        th.Join();
        if (thrownException != null)
        {
            throw thrownException;
        }

        return ret;
    }

    /// <summary>
    /// Catches when the dialog is displayed, and processes anything
    /// sitting in the queue.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs eventargs)
    {
        //
        // Pass on this event.
        //
        base.OnVisibleChanged(eventargs);

        //
        // If we are visible now, inform the thread it can run.
        //
        if (Visible)
        {
            shownEvent.Set();
        }
    }

    /// <summary>
    /// Cleanup resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        if (disposing)
        {
            shownEvent.Close();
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
        this.label = new System.Windows.Forms.Label();
        this.picture = new System.Windows.Forms.PictureBox();
        this.cancelButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // m_label
        // 
        label.Font = new System.Drawing.Font(StringDecoder.Decode("1272"), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
        label.Location = new System.Drawing.Point(72, 32);
        label.Name = StringDecoder.Decode("\u0005).;./)\u0016;8?6");
        label.Size = new System.Drawing.Size(204, 40);
        label.TabIndex = 1;
        label.Text = StringDecoder.Decode("\n6?;)?z\r;3.");
        // 
        // m_picture
        // 
        picture.Image = new System.Drawing.Bitmap(48, 48);
        picture.Location = new System.Drawing.Point(16, 16);
        picture.Name = StringDecoder.Decode("\u0005*(5=(?))\n39./(?");
        picture.Size = new System.Drawing.Size(48, 48);
        picture.TabIndex = 2;
        picture.TabStop = false;
        // 
        // m_cancel
        // 
        cancelButton.Location = new System.Drawing.Point(103, 88);
        cancelButton.Name = StringDecoder.Decode("\u0005;85(.\u0018/..54");
        cancelButton.Size = new System.Drawing.Size(88, 24);
        cancelButton.TabIndex = 3;
        cancelButton.Text = StringDecoder.Decode("\u0019;49?6");
        cancelButton.Visible = false;
        cancelButton.Click += new System.EventHandler(OnCancelClicked);
        // 
        // WaitDialog
        // 
        this.AutoScaleBaseSize = Form.GetAutoScaleSize(this.Font).ToSize();
        this.ClientSize = new System.Drawing.Size(294, 120);
        this.ControlBox = false;
        this.Controls.AddRange(new Control[] {
                                                  this.cancelButton,
                                                  this.picture,
                                                  this.label});
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringDecoder.Decode("\n(5=(?))\u001E3;65=");
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = StringDecoder.Decode("\u001B-;(?");
        this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// The function that will execute on a different thread.
    /// </summary>
    private void Run()
    {
        try
        {
            task();
        }
        catch (Exception thrown)
        {
            thrownException = thrown;
        }
        finally
        {
            //
            // Wait for this window to be visible.
            //
            shownEvent.WaitOne();

            //
            // Close the window.
            //
                BeginInvoke(new MethodInvoker(Close));
        }
    }

    /// <summary>
    /// Called when the cancel button is clicked.
    /// </summary>
    private void OnCancelClicked(object sender, EventArgs eventargs)
    {
        //
        // Fire the cancel handler to indicate a cancel.
        //
        if (cancelHandler != null)
        {
                cancelHandler(this, eventargs);
                cancelButton.Enabled = false;
            }
        }
    /// <summary>
    /// Sets the text of the label.
    /// </summary>
    /// <param name="obj">Text to set the label to.</param>
    private void SetLabelText(object obj)
    {
        label.Text = obj.ToString();
    }

    /// <summary>
    /// Gets the text of the label.
    /// </summary>
    /// <returns>Text set to the label.</returns>
    private object GetLabelText()
    {
        return label.Text;
    }

    /// <summary>
    /// Sets the text of the window title.
    /// </summary>
    /// <param name="ev">Text to set the window title to.</param>
    private void SetWindowText(object ev)
    {
        base.Text = ev.ToString();
    }

    /// <summary>
    /// Gets the text of the window title.
    /// </summary>
    /// <returns>Text set to the window title</returns>
    private object GetWindowText()
    {
        return base.Text;
    }

    /// <summary>
    /// Sets the button text.
    /// </summary>
    /// <param name="ev">The text to set the cancel button label to.</param>
    private void SetButtonText(object ev)
    {
        cancelButton.Text = ev.ToString();
    }

    /// <summary>
    /// Sets the button handler, and shows the cancel button only when
    /// a handler is given.
    /// </summary>
    /// <param name="ev">The event handler to fire when the cancel button is
    /// clicked.</param>
    private void SetButtonHandler(object ev)
    {
        cancelButton.Visible = (ev != null);
        cancelHandler = (EventHandler)ev;
    }

    //
    // Delegates to safely call methods on another thread.
    //
    private delegate void ValueSetter(object obj);
    private delegate object ValueGetter();

    /// <summary>
    /// Gets or sets the text displayed in the title bar.
    /// </summary>
    public override string Text
    {
        get
        {
            if (InvokeRequired)
                return (string)Invoke(new ValueGetter(GetWindowText));
            else
                return (string)GetWindowText();
        }
        set
        {
            if (InvokeRequired)
                Invoke(new ValueSetter(SetWindowText), new object[] {value});
            else
                SetWindowText(value);
        }
    }

    /// <summary>
    /// Gets or sets the text displayed in the wait dialog.
    /// </summary>
    public string Message
    {
        get
        {
            if (InvokeRequired)
                return (string)Invoke(new ValueGetter(GetLabelText));
            else
                return (string)GetLabelText();
        }
        set
        {
            if (InvokeRequired)
                Invoke(new ValueSetter(SetLabelText), new object[] {value});
            else
                SetLabelText(value);
        }
    }

    /// <summary>
    /// Sets the text displayed on the cancel button.
    /// </summary>
    public string ButtonText
    {
        set
        {
            if (InvokeRequired)
                Invoke(new ValueSetter(SetButtonText), new object[] {value});
            else
                SetButtonText(value);
        }
    }

    /// <summary>
    /// Sets the event handler to run when the cancel button
    /// is clicked.
    /// </summary>
    public EventHandler ButtonHandler
    {
        set
        {
            if (InvokeRequired)
                Invoke(new ValueSetter(SetButtonHandler), new object[] {value});
            else
                SetButtonHandler(value);
        }
    }
}
