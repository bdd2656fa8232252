// Stands in for the popup container and the exception manager of Syncfusion's Windows Forms library
// (Syncfusion.Windows.Forms): PopupControlContainer, PopupClosedEventArgs and ExceptionManager.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
	/// <summary>How a popup was closed.</summary>
	public enum PopupCloseType
	{
		/// <summary>A choice was made.</summary>
		Done,
		/// <summary>It was closed without a choice.</summary>
		Canceled
	}

	public class PopupClosedEventArgs : EventArgs
	{
		private readonly PopupCloseType popupCloseType;

		internal PopupClosedEventArgs(PopupCloseType popupCloseType)
		{
			this.popupCloseType = popupCloseType;
		}

		public PopupCloseType PopupCloseType
		{
			get
			{
				return popupCloseType;
			}
		}
	}

	/// <summary>
	/// A panel that pops up under a part of its parent control, on top of the other controls of the parent's
	/// form. BeforePopup may cancel the showing; Popup follows it; CloseUp tells how it was closed.
	/// </summary>
	public class PopupControlContainer : Panel
	{
		private Control popupParent;
		private bool showing;

		public event CancelEventHandler BeforePopup;

		public event EventHandler Popup;

		public event EventHandler<PopupClosedEventArgs> CloseUp;

		public PopupControlContainer()
		{
			BorderStyle = BorderStyle.FixedSingle;
			Visible = false;
		}

		/// <summary>The control the popup belongs to.</summary>
		internal Control PopupParent
		{
			get
			{
				return popupParent;
			}
		}

		internal bool Showing
		{
			get
			{
				return showing;
			}
		}

		/// <summary>Shows the popup under the given part of the parent (above it when there is no room below).</summary>
		internal void ShowPopup(Control parent, Rectangle area)
		{
			Form form = parent.FindForm();
			if (showing || form == null)
			{
				return;
			}
			popupParent = parent;
			CancelEventArgs e = new CancelEventArgs();
			if (BeforePopup != null)
			{
				BeforePopup(this, e);
			}
			if (e.Cancel)
			{
				return;
			}
			Point below = form.PointToClient(parent.PointToScreen(new Point(area.Left, area.Bottom)));
			if (below.Y + Height > form.ClientSize.Height)
			{
				below.Y = Math.Max(0, below.Y - area.Height - Height);
			}
			below.X = Math.Max(0, Math.Min(below.X, form.ClientSize.Width - Width));
			Location = below;
			form.Controls.Add(this);
			BringToFront();
			Visible = true;
			showing = true;
			if (Popup != null)
			{
				Popup(this, EventArgs.Empty);
			}
		}

		/// <summary>Hides the popup (the focus it held goes back to its parent) and tells how it was closed.</summary>
		internal void HidePopup(PopupCloseType closeType)
		{
			if (!showing)
			{
				return;
			}
			if (ContainsFocus)
			{
				FocusParent();
			}
			showing = false;
			Visible = false;
			if (Parent != null)
			{
				Parent.Controls.Remove(this);
			}
			if (CloseUp != null)
			{
				CloseUp(this, new PopupClosedEventArgs(closeType));
			}
		}

		/// <summary>Gives the focus back to the parent while the popup stays open.</summary>
		public void FocusParent()
		{
			if (popupParent != null)
			{
				popupParent.Focus();
			}
		}
	}

	/// <summary>
	/// Where the grid's exception handlers report what they caught. With PassThroughExceptions the caller
	/// rethrows; otherwise the exception is written to the trace and the caller goes on.
	/// </summary>
	public static class ExceptionManager
	{
		private static bool passThroughExceptions;

		public static bool PassThroughExceptions
		{
			get
			{
				return passThroughExceptions;
			}
			set
			{
				passThroughExceptions = value;
			}
		}

		/// <summary>Reports a caught exception; true when it was dealt with, false when the caller should rethrow.</summary>
		public static bool RaiseExceptionCatched(object sender, Exception e)
		{
			if (passThroughExceptions)
			{
				return false;
			}
			Trace.WriteLine(sender + ": " + e);
			return true;
		}
	}
}
