/*
 * Provides an abstract two-column details list whose second column shows each row's rating as an
 * image, which the user changes through a drop-down editor laid over the cell. The list paints
 * that column itself by answering the control's reflected custom-draw notifications, drawing the
 * image that rankingImages maps to the item's rating. A click on the rating column of the focused
 * row moves the ImageComboBox over that cell. Moving focus back to the list, through Escape, a
 * committed choice, a scroll or a resize, makes the editor hide itself on Leave. Subclasses supply
 * the image map, the first column's label and the context menu through hooks called from the
 * constructor.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
public abstract class RatingListViewBase : ColumnFillListView
{
	private const int OCM_NOTIFY = 0x204E;
	private const int WM_HSCROLL = 0x0114;
	private const int WM_VSCROLL = 0x0115;
	private const int NM_CUSTOMDRAW = -12;
	private const int CDDS_PREPAINT = 0x00000001;
	private const int CDDS_ITEMPREPAINT = 0x00010001;
	private const int CDDS_SUBITEMPREPAINT = 0x00030001;
	private const int CDRF_DODEFAULT = 0x0;
	private const int CDRF_SKIPDEFAULT = 0x4;
	private const int CDRF_NOTIFYITEMDRAW = 0x20;
	private const int CDRF_NOTIFYSUBITEMDRAW = 0x20;
	private const int LVM_GETSUBITEMRECT = 0x1038;

	/// <summary>
	/// Maps rating values to images and is handed to the editor, so every rating an item holds must
	/// be a key here.
	/// </summary>
	protected SortedList rankingImages;
	protected ImageComboBox ratingEditor;
	/// <summary>
	/// Shown on right-click only while at least one item is selected; a subclass creates it in
	/// InitializeActions.
	/// </summary>
	protected ContextMenu itemContextMenu;
	//--------------------------------

#region Abstraction

	//--------------------------------

	protected abstract string GetTextColumnLabel();
	protected abstract void InitializeRankingImageMap();

#endregion

#region Native Method

	//--------------------------------

	[DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
  private static extern void SendMessage(IntPtr hWnd, int msg, int wParam, ref NativeRect lParam);

	#endregion

#region Initialization(2)

	//--------------------------------
	public RatingListViewBase()
	{
		SetStyle(ControlStyles.UserPaint, false);
		View = System.Windows.Forms.View.Details;
		FullRowSelect = true;
		HideSelection = false;

    // Order matters: the image map must exist before the editor is built from it, the editor's
    // height then sets the row height, and InitializeActions runs last so a subclass can rely on
    // the columns and editor.
    InitializeRankingImageMap();
		this.CreateRatingEditor();
		// A 1-pixel-wide image list sets the row height to the editor's height: an editor 21
		// pixels tall gives 1×21 images and rows at least 21 pixels high, so the overlaid editor
		// fits its row.
		Size s=ratingEditor.Size;
		s.Width=1;
		ImageList imageList=new ImageList();
		imageList.ImageSize=s;
		SmallImageList =imageList;
		this.InitializeColumns();

    InitializeActions();
	}
	public void ClearSelection()
	{
		SelectedItems.Clear();
	}

#endregion

#region Overridable Method

	//--------------------------------

// Control
	protected override void WndProc(ref Message message)
	{
		base.WndProc (ref message);

		switch(message.Msg)
		{
      case OCM_NOTIFY:
				ColumnFillListView.NotifyHeader header=(ColumnFillListView.NotifyHeader)message.GetLParam(typeof(ColumnFillListView.NotifyHeader));
				switch(header.Code)
				{
					case NM_CUSTOMDRAW:
						this.HandleCustomDraw(ref message);
						return;
				}
				return;
			// Scrolling would leave the editor over the wrong row, so focus returns to the list
			// and the editor's Leave handler hides it.
			case WM_HSCROLL: // 水平スクロール
			case WM_VSCROLL: // 垂直スクロール
				Focus();
				return;
		}
	}
	protected override void OnResize(EventArgs args)
	{
		base.OnResize (args);

		// A resize moves columns and rows, so an open editor is closed by taking focus away from
		// it.
		if(ratingEditor.Focused && ratingEditor.Visible)
		{
			Focus();
		}
	}
	protected override void OnColumnClick(ColumnClickEventArgs args)
	{
		base.OnColumnClick (args);

		// Column 1 sorts by rating through RatingItemComparer; any other column clears the sorter
		// so the list uses its own text sort. Each click toggles the order, starting from the
		// Ascending set in InitializeColumns.
		ListViewItemSorter = null;
		if(args.Column==1)
		{
			ListViewItemSorter = new RatingItemComparer();
		}

		if(Sorting==System.Windows.Forms.SortOrder.Ascending)
		{
			Sorting=System.Windows.Forms.SortOrder.Descending;
		}
		else
		{
			Sorting=System.Windows.Forms.SortOrder.Ascending;
		}
	}

	//--------------------------------
	protected virtual void InitializeActions()
	{
	}
	//--------------------------------
	protected override void OnSelectedIndexChanged(EventArgs args)
	{
		base.OnSelectedIndexChanged (args);
		this.UpdateContextMenu();
	}
	//--------------------------------

	protected override void Dispose( bool disposing )
	{
		// 破棄済みの場合、ここで終了。
		if( IsDisposed )
			return;
		base.Dispose (disposing);
	}
	protected void ShowEditor()
	{
		// The editor covers column 1 of the focused row: its left edge is column 0's width, its
		// size matches that cell, and it opens on the row's current rating.
		RatingListViewItem focusedItem=(RatingListViewItem)FocusedItem;
		if(focusedItem != null)
		{
			ratingEditor.Parent = this;
			ratingEditor.Size = new Size(Columns[1].Width, focusedItem.Bounds.Bottom - focusedItem.Bounds.Top);
			ratingEditor.Location	= new Point(this.GetColumnLeft(1), focusedItem.Bounds.Y);
			ratingEditor.SelectedItem	= focusedItem.Rating;
			ratingEditor.Show();
			ratingEditor.Focus();
		}
	}
	//--------------------------------
	protected override void OnClick(EventArgs args)
	{
		base.OnClick (args);

		// クリック位置のカラムのインデックスを求める
		int targetColumnIndex	= -1;
		// Finds the column under the cursor from running totals of widths: with widths 240 and
		// 100, x = 250 misses 0–240 and falls in 240–340, giving column 1; a point past the last
		// column leaves -1.
		int divergence=0;
		int total=0;
		int x	= this.PointToClient(Cursor.Position).X;
		for (int i = 0; i < Columns.Count; i++)
		{
			total += Columns[i].Width;
			if (x >= divergence && x < total)
			{
				targetColumnIndex = i;
				break;
			}
			divergence = total;
		}

		if(targetColumnIndex >= 0 && FocusedItem!=null)
		{
			string columnText = Columns[targetColumnIndex].Text;
			// Matches the header text InitializeColumns gives the rating column, so only that
			// column opens the editor.
			if(columnText == StringDecoder.Decode("\u0008;.34="))
			{
				// 編集ウィンドウを表示

				this.ShowEditor();
			}
		}
	}
	protected virtual void OnCmbSelectionChanged(object _sender, EventArgs _args)
	{
		// Reselects the row and moves focus back to the list, which fires the editor's Leave and
		// hides it.
		FocusedItem.Selected = true;
		Focus();
	}
	protected virtual void RatingListViewItemCustomDraw(Graphics g, Rectangle r, RatingListViewItem item, Color backColor)
	{
		// 背景描画
		Brush brush = new SolidBrush(backColor);
		// Fills the whole sub-item rectangle with the chosen colour, then draws the image for
		// item.Rating at its top-left corner; the rating must be a key of rankingImages.
		g.FillRectangle(brush, r);
		brush.Dispose();

		// 評価画像描画
		g.DrawImage((Image)rankingImages[item.Rating], new Point(r.X, r.Y));
	}

#endregion

#region Private Method(2)

	//--------------------------------
	private bool HandleCustomDraw(ref Message message)
	{
		// The default reply keeps normal drawing for every stage and sender not handled below.
		message.Result =	(IntPtr)CDRF_DODEFAULT;

		CustomDrawHeader nmHdr = (CustomDrawHeader)message.GetLParam(typeof(CustomDrawHeader));
		// Only notifications sent by this control's own window are handled.
		if(nmHdr.notifyHeader.HwndFrom != Handle)
		{
			return false;
		}

		switch(nmHdr.code)
		{
			// Asking for item and then sub-item notifications is what makes the control report
			// CDDS_SUBITEMPREPAINT for each cell.
			case CDDS_PREPAINT :
				message.Result = (IntPtr)CDRF_NOTIFYITEMDRAW;
				break;
			case CDDS_ITEMPREPAINT :
				message.Result = (IntPtr)CDRF_NOTIFYSUBITEMDRAW;
				break;
			case CDDS_SUBITEMPREPAINT :
				this.DrawSubItem(ref message);
				break;
		}

		return false;
	}
	private void DrawSubItem(ref Message message)
	{
		CustomDrawArgs nmCustomDraw = (CustomDrawArgs)message.GetLParam(typeof(CustomDrawArgs));
		int index		= (int)nmCustomDraw.header.itemIndex;
		int subindex	= nmCustomDraw.subItemIndex;

		// Only the rating column is drawn here; other cells keep default text drawing.
		if(subindex != 1)
		{
			return;
		}

		RatingListViewItem item = (RatingListViewItem)Items[index];
		if(item == null)
		{
			throw new ValidationException("" + index);
		}

		ListViewItem.ListViewSubItem subItem = item.SubItems[subindex];
		if(subItem == null)
		{
			throw new ValidationException("" + subindex);
		}

		Rectangle subItemRect = this.GetSubItemRect(index, subindex);

		// Selected rows use the highlight colour while the list has focus and the control colour
		// when it doesn't; unselected rows use BackColor.
		Color backColor = this.BackColor;
		if(item.Selected && Focused)
		{
			backColor = SystemColors.Highlight;
		}
		else if(item.Selected && !Focused)
		{
			backColor = SystemColors.Control;
		}

		Graphics g = Graphics.FromHdc(nmCustomDraw.header.deviceContext);
		RatingListViewItemCustomDraw(g, subItemRect, item, backColor);
		g.Dispose();

		// Tells the control not to paint this cell itself, so its empty text doesn't cover the
		// image.
		message.Result = (IntPtr)CDRF_SKIPDEFAULT;
	}
	private Rectangle GetSubItemRect(int itemIndex, int subItemIndex)
	{
		// サブアイテムの矩形を求める
		NativeRect rect = new NativeRect();
		// LVM_GETSUBITEMRECT reads the sub-item index from Top and the kind of rectangle from
		// Left, and writes the result back into the same struct.
		rect.Top	= subItemIndex;
		rect.Left	= 0;
		SendMessage(Handle, LVM_GETSUBITEMRECT, itemIndex, ref rect);

		return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
	}

#endregion

#region Private Method(3)

	//--------------------------------
  private void CreateRatingEditor()
  {
    // Built from rankingImages, so the image map must already exist; it starts hidden as a child
    // of the list, so its Location is in list coordinates.
    ratingEditor = new ImageComboBox( rankingImages );
		ratingEditor.Leave += new System.EventHandler(this.OnEditorLeave);
		ratingEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnEditorKeyPress);
		ratingEditor.SelectionChangeCommitted +=new System.EventHandler(OnCmbSelectionChanged);
    ratingEditor.Hide();
    Controls.Add(ratingEditor);
  }

	//--------------------------------

	private void OnEditorLeave(Object sender, EventArgs args)
	{
		Control control = (Control)sender;
		control.Hide();
	}
	//--------------------------------
	private void OnEditorKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
		// Escape (0x1B) returns focus to the list, and the editor's Leave handler then hides it.
		if(e.KeyChar == 0x1B)
		{
			FocusedItem.Selected = true;
			Focus();
		}
	}
	//--------------------------------
	private int GetColumnLeft(int columnIndex)
	{
		// A column's left edge is the sum of the widths before it, so GetColumnLeft(1) is column
		// 0's width; an index outside the columns throws ValidationException.
		if(columnIndex < 0 || columnIndex >= Columns.Count)
		{
			throw new ValidationException("");
		}

		int columnLeft = 0;
		for(int childIndex = 0; childIndex < columnIndex; ++childIndex)
		{
			columnLeft += Columns[childIndex].Width;
		}
		return columnLeft;
	}
	//--------------------------------

	private void UpdateContextMenu()
	{
		// Runs on every selection change, so the menu goes away when the last item is deselected.
		bool selected = 0 < SelectedItems.Count;
		ContextMenu = selected ? itemContextMenu : null;
	}
	//--------------------------------
  private void InitializeColumns()
  {
		ColumnHeader header = new ColumnHeader();
    header.Text = GetTextColumnLabel();
    header.Width = 240;
    ColumnHeader star = new ColumnHeader();
    star.Text = StringDecoder.Decode("\u0008;.34=");
    star.Width = LastColumnWidth;
    Columns.AddRange(new ColumnHeader[]{header, star});
		Sorting = System.Windows.Forms.SortOrder.Ascending;
	}

#endregion

#region QlistViewItemClass

	/// <summary>
	/// The constructor adds an empty sub-item so column 1 exists for custom drawing.
	/// </summary>
	public class RatingListViewItem : ListViewItem
	{
		private int rating;

		public RatingListViewItem(int rating, string text) : base(text)
		{
			this.rating = rating;
			SubItems.Add("");
		}
		//--------------------------------

		public int Rating
		{
			get
			{
				return rating;
			}
			set
			{
				rating = value;
			}
		}
	}

	private class RatingItemComparer : IComparer
	{
		public RatingItemComparer(){}

		//--------------------------------

		public int Compare (object x, object y)
		{
			RatingListViewItem item1 = (RatingListViewItem)x;
			RatingListViewItem item2 = (RatingListViewItem)y;
			
			// Reverses its own result when the list is Descending: ratings 3 and 1 compare as 1,
			// returned as -1, so 3 comes first.
			int result = item1.Rating.CompareTo(item2.Rating);
			if(item1.ListView.Sorting == SortOrder.Descending)
			{
				return -result;
			}
			return result;
		}
	}

#endregion

#region Native Structure

	/// <summary>
	/// Laid out field by field like the native custom-draw record, since GetLParam copies the
	/// notification memory into it.
	/// </summary>
	private struct CustomDrawHeader
	{
		public ColumnFillListView.NotifyHeader notifyHeader;
		public int code;
		public IntPtr deviceContext;
		public NativeRect bounds;
		public uint itemIndex;
		public uint flags;
		public IntPtr extra;
	}

	private struct CustomDrawArgs
	{
		public CustomDrawHeader header;
		public uint stage;
		public uint reserved;
		public int subItemIndex;
	}

	private struct NativeRect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

#endregion

}
