/*
 * Shows a rating list of URIs in which each row is tagged with its Uri, shows a short name in the
 * text column and shows the full path or address as a tooltip. AddUri, RemoveUri, removal by
 * Delete key or menu, and a changed rating in the editor each raise UriChanged so a listener can
 * react to the new contents. Rows are found by comparing tags with Uri.Equals. The base
 * constructor's virtual calls build the image map and the delete menu before this constructor
 * attaches the menu handler.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
public class UriPlaylistView : RatingListViewBase
{
	protected ToolTip itemToolTip=null;

	private MenuItem deleteMenuItem;

	/// <summary>
	/// Index of the row whose tooltip is showing, -1 for none, so moving within one row doesn't
	/// reset the tooltip.
	/// </summary>
	private int toolTipIndex;

	private UriChangedHandler uriChanged;

#region Initialization

	//--------------------------------

	public UriPlaylistView()
	{
		LabelEdit = false;
		toolTipIndex		= -1;

		this.InitializeToolTip();
		// Must follow the base constructor, whose InitializeActions call created deleteMenuItem.
		this.AttachMenuHandlers();
	}

#endregion

#region QOmageProperty

	//--------------------------------

	public void AddUri(Uri uri, int rating)
	{
		System.EventArgs args;

		// No check is made for an equal Uri already listed, so duplicates can be added; FindItem
		// then returns the first.
		ValidationException.RequireNonNull(new object[]{uri});

		RatingListViewItem item = new RatingListViewItem(rating, this.GetDisplayText(uri));
		item.Tag = uri;

		BeginUpdate();
		Scrollable = false;
		Items.Add(item);
		Scrollable = true;
		EndUpdate();

		// The new row becomes the only selected one and is scrolled into view before listeners
		// hear of the change.
		this.SelectUri(uri);

		if(uriChanged != null)
		{
			args = new System.EventArgs();
			uriChanged(this, args);
		}
	}
	//--------------------------------
	public void RemoveUri(Uri uri)
	{
		System.EventArgs args;

    ValidationException.RequireNonNull(new object[]{uri});

		// An absent Uri throws ValidationException carrying its display text.
		ListViewItem item = this.FindItem(uri);
		if(item == null)
		{
			throw new ValidationException("" + this.GetDisplayText(uri));
		}

		BeginUpdate();
		Scrollable = false;
		Items[item.Index].Remove();
		Scrollable = true;
		EndUpdate();

		if(uriChanged != null)
		{
			args = new System.EventArgs();
			uriChanged(this, args);
		}
	}
	//--------------------------------
	public new void ClearSelection()
	{
		// Hides the base ClearSelection and removes every item, not just the selection, without
		// raising UriChanged; it is not virtual, so a call through a RatingListViewBase reference
		// only deselects. The tooltip index resets because the old row indices are gone.
		this.Items.Clear();
    this.toolTipIndex = -1;
	}
  
  //--------------------------------
  public void SelectUri(Uri uri)
  {
    ListViewItem item = this.FindItem(uri);
		if(item == null)
		{
			throw new ValidationException("");
		}

		// base.ClearSelection deselects without removing items, unlike this class's
		// ClearSelection.
		base.ClearSelection();
		item.Selected   = true;
		item.EnsureVisible();
  }

#endregion

#region QStorageAccessor

	//--------------------------------

	public SortedList RankingImages
	{
		get
		{
			return rankingImages;
		}
	}

#endregion

#region QRankEvent

	//--------------------------------

	public event UriChangedHandler UriChanged
	{
		// Synchronized locks the instance while a handler is added or removed.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			uriChanged += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			uriChanged -= value;
		}
	}

	public delegate void UriChangedHandler(UriPlaylistView sender, EventArgs args);

#endregion

#region Method of Super Type: RatingListViewBase

	//--------------------------------
	protected override void Dispose( bool disposing )
	{
		// ツールチップを破棄。
		this.DisposeToolTip();

		base.Dispose(disposing);
	}
	//--------------------------------
	protected override string GetTextColumnLabel()
	{
		return StringDecoder.Decode("\u000E3.6?");
	}

	//--------------------------------

	protected override void OnKeyUp(KeyEventArgs args)
	{
		base.OnKeyUp(args);

		Keys key = args.KeyCode;
		Keys modifiers = args.Modifiers;
		if(key.Equals(Keys.Delete) && modifiers.Equals(Keys.None))
		{
			// メニューと同様の処理を行う
			this.RemoveSelectedItems();
		}
	}
	//--------------------------------
	protected override void OnMouseDown(MouseEventArgs args)
	{
		base.OnMouseDown (args);
		if(args.Button == MouseButtons.Right)
		{
			// Right-click on empty space drops the selection, which also removes the context menu;
			// on an unselected row it selects only that row, while a selected row keeps a multiple
			// selection so Delete acts on all of it.
			ListViewItem item = GetItemAt(args.X, args.Y);
			if(item == null)
			{
				base.ClearSelection();
				return;
			}

			if(!item.Selected)
			{
				base.ClearSelection();
				item.Selected = true;
			}
		}
	}
	//--------------------------------
	protected override void OnMouseMove(MouseEventArgs args)
	{
		base.OnMouseMove (args);

		ListViewItem item = GetItemAt(args.X, args.Y);
		if(item == null)
		{
			toolTipIndex = -1;
			itemToolTip.SetToolTip(this, null);
			return;
		}

		if(item.Index != toolTipIndex)
		{
			toolTipIndex = item.Index;
			string pathOrUrl = this.GetPathOrUrl((Uri)item.Tag);
			itemToolTip.SetToolTip(this, pathOrUrl);
		}
	}
	//--------------------------------
	protected override void OnCmbSelectionChanged(object sender, EventArgs args)
	{
		int rateTo = (int)ratingEditor.SelectedItem;
		RatingListViewItem item    = (RatingListViewItem)FocusedItem;
		// Only a real change updates the rating and raises UriChanged; the base call then returns
		// focus, closing the editor.
		if(!item.Rating.Equals(rateTo))
		{
			item.Rating = rateTo;

			if(uriChanged != null)
			{
				uriChanged(this, new System.EventArgs());
			}
		}

		base.OnCmbSelectionChanged (sender, args);
	}
	//--------------------------------
  protected override void InitializeRankingImageMap()
  {
		// Runs from the base constructor, before this class's constructor body; each ImageCache id
		// becomes a key mapped to its image.
		rankingImages = new SortedList(new ImageCache.KeyOrderComparer());

    foreach(int imageIndex in ImageCache.GetInstance().Ids)
		{
			rankingImages[imageIndex] = ImageCache.GetInstance().GetImage(imageIndex);
		}
	}
	//--------------------------------
	protected override void InitializeActions()
	{
		deleteMenuItem = new MenuItem(StringDecoder.Decode("\u001E?6?.?"));
		itemContextMenu = new ContextMenu();
		itemContextMenu.MenuItems.Add(deleteMenuItem);

		// No menu until a selection exists; UpdateContextMenu attaches it then.
		this.ContextMenu = null;
	}

#endregion

#region Private Method

	//--------------------------------
	private ListViewItem FindItem(Uri uri)
	{
    ListViewItem tracked = null;
		foreach(ListViewItem item in Items)
		{
			// Every Tag must be a Uri, which AddUri ensures; the linear scan stops at the first
			// equal one, or returns null.
			if(((Uri)item.Tag).Equals(uri))
			{
				tracked = item;
				break;
			}
		}
		return tracked;
	}
	//--------------------------------

	private void AttachMenuHandlers()
	{
		deleteMenuItem.Click	+=new System.EventHandler(this.OnDeleteMenuClick);
	}
	//--------------------------------
	private void OnDeleteMenuClick(Object sender, EventArgs args)
	{
		this.RemoveSelectedItems();
	}
	//--------------------------------
	private string GetDisplayText(Uri uri)
	{
		// A file shows only its file name, so C:\x\y.wav shows as y.wav; other URIs show their
		// absolute form without trailing slashes.
		return uri.IsFile ? Path.GetFileName(uri.LocalPath) : uri.AbsoluteUri.TrimEnd('/');
	}
	//--------------------------------
	private string GetPathOrUrl(Uri uri)
	{
		return uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
	}
	//--------------------------------

	private void InitializeToolTip()
	{
		itemToolTip = new ToolTip();
		itemToolTip.AutomaticDelay	= 1000;
		itemToolTip.AutoPopDelay	= 6000;
		itemToolTip.ReshowDelay		= 250;
		itemToolTip.ShowAlways		= true;
	}
	//--------------------------------

	private void DisposeToolTip()
	{
		if(null != itemToolTip)
		{
			itemToolTip.Dispose();
			itemToolTip = null;
		}
	}
	//--------------------------------
	private void RemoveSelectedItems()
	{
		// Copies the selection first because removing items changes the live SelectedItems
		// collection being walked.
		ArrayList selectedItems = new ArrayList(SelectedItems);

		BeginUpdate();
		Scrollable = false;
		foreach(ListViewItem item in selectedItems)
		{
			Items.Remove(item);
		}
		Scrollable = true;
		EndUpdate();
    
    {
		System.EventArgs args;
		// UriChanged fires even when nothing was selected and nothing was removed.
		if(uriChanged != null)
		{
			args = new System.EventArgs();
			uriChanged(this, args);
		}
    }
    
	}

#endregion

}
