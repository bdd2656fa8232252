using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Combo box containing a list of images that may be selected by
/// their index value.
/// </summary>
public class ImageComboBox : ComboBox {
    /// <summary>
    /// Maps integers to image objects.
    /// </summary>
    private IDictionary images;

    /// <summary>
    /// Sends a windows message to setup a control.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern void SendMessage(IntPtr hwnd, int wmsg, int wParam,
        int lParam);

    /// <summary>
    /// Constructs an image combo box from a passed mapping.
    /// </summary>
    /// <param name="imageMap">The mapping of integers to images
    /// that will be shown in this combo box.</param>
    public ImageComboBox(SortedList imageMap)
    {
        ValidationException.RequireNonNull(new object[]{imageMap});

        foreach (object key in imageMap.Keys)
        {
            Items.Add(key);
        }

        images = imageMap;

        DrawMode = DrawMode.OwnerDrawFixed;
        DropDownStyle = ComboBoxStyle.DropDownList;
        SelectedIndex = 0;

        SetItemHeight();
    }

    /// <summary>
    /// Sets the maximum height of the image, so that all of them will be shown
    /// cleanly.
    /// </summary>
    private void SetItemHeight()
    {
        int max = 0;
        foreach (Image img in images.Values)
        {
            if (img.Height > max)
            {
                max = img.Height;
            }
        }

        if (max <= 0)
        {
            throw new ValidationException(StringDecoder.Decode("1279"));
        }

        ItemHeight = max;
    }

    /// <summary>
    /// Overrides the event to display an element.
    /// </summary>
    /// <param name="ev">The draw item event arguments.</param>
    protected override void OnDrawItem(DrawItemEventArgs ev)
    {
        //
        // Let our parent handle it first.
        //
        base.OnDrawItem(ev);

        //
        // Ensure bounds.
        //
        int id = ev.Index;
        if (id >= 0 && id < Items.Count)
        {
            //
            // Grab settings.
            //
            Graphics graph = ev.Graphics;
            Rectangle rect = ev.Bounds;

            //
            // Blank it out.
            //
            Brush brush = null;
            if (((int)ev.State & (int)DrawItemState.Focus) == 0 ||
                ((int)ev.State & (int)DrawItemState.ComboBoxEdit) != 0)
            {
                brush = new SolidBrush(BackColor);
            }
            else
            {
                brush = new SolidBrush(SystemColors.Highlight);
            }
            graph.FillRectangle(brush, rect);
            brush.Dispose();  // Don't leak resources.

            //
            // Get our image for this index and draw it.
            //
            Image img = (Image)images[Items[id]];
            graph.DrawImage(img, new Point(rect.X, rect.Y));
        }
    }
    /// <summary>
    /// Catch when the window is displayed.
    /// </summary>
    /// <param name="ev">The event arguments.</param>
    protected override void OnVisibleChanged(EventArgs ev)
    {
        //
        // Let our parent handle it.
        //
        base.OnVisibleChanged(ev);

        //
        // If we were just shown, set our appropriate message.
        //
        if (Visible)
        {
            SendMessage(this.Handle, 0x0155, 1, 0);
        }
    }
}
