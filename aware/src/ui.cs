/*
 * Shows document search results in Syncfusion grids. Rating cells draw an image taken from
 * ImageCache and open a drop-down list of those images. Picking an image runs a rating command and
 * closes the cell. DocumentGrid2 chooses a cell model for each column by property name, keeps its
 * sort column and direction in a settings table, and changes each document's abstract with a
 * pattern built from its comma-separated match terms before the grid shows it. Other classes size
 * cells, show source links with file sizes, rename titles in place, and give panels tooltips and a
 * help topic.
 */
using com.renbeNor.aware.domainFacade;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// Draws a rating cell, opens a list of every cached rating image, and commits the choice through
/// commitValue. The text box is turned off, so the cell can only be changed through the list or the
/// keyboard.
/// </summary>
public class RatingDropDownRenderer : GridDropDownCellRenderer, IDropDownCellHost
{
	/// <summary>
	/// Owner-drawn list whose items are the ImageCache images, in the cache's order. Item i
	/// therefore matches Ids[i], which the renderer uses to pick the selected row.
	/// </summary>
	public class RatingListBox : GridComboBoxListBoxPart
	{
		private GridCellModelBase owner;
		public RatingListBox(GridCellModelBase cellModel)
		{
			this.owner = cellModel;
			this.DrawMode = DrawMode.OwnerDrawFixed;
			foreach (Image img in ImageCache.GetInstance().Images)
			{
				this.Items.Add(img);
			}
			// Each row is as tall as the tallest cached image, so no image gets cut off.
			this.ItemHeight = ImageCache.GetInstance().MaxHeight;
		}
		protected override void OnDrawItem(DrawItemEventArgs args)
		{
			SolidBrush solidBrush = new SolidBrush(args.BackColor);
			Image image = (Image)ImageCache.GetInstance().Images[args.Index];
			// Centers the image across the row and keeps it at the top. For example, a 40-pixel
			// row with a 16-pixel image starts at Bounds.X + 12.
			int x = args.Bounds.X + (args.Bounds.Width - image.Width) / 2;
			int y = args.Bounds.Y;
			args.Graphics.FillRectangle(solidBrush, args.Bounds);
			solidBrush.Dispose();
			args.Graphics.DrawImage(image, x, y, image.Width, image.Height);
		}
		protected override void OnMouseDown(MouseEventArgs args)
		{
			if (args.Button == MouseButtons.Left)
			{
				// IndexFromPoint returns a negative value when the click misses every item. In
				// that case the current selection stays, but the value is still committed.
				int clicked = this.IndexFromPoint(args.Location);
				if (clicked >= 0)
				{
					this.SelectedIndex = clicked;
				}
				// The cast assumes the grid's current renderer is this renderer type. That holds
				// while the cell owning this list is the one being edited.
				RatingDropDownRenderer currentCellRenderer = (RatingDropDownRenderer)this.owner.Grid.CurrentCellRenderer;
				if (currentCellRenderer != null)
				{
					currentCellRenderer.commitValue();
				}
			}
		}
	}
	/// <summary>
	/// maxWidth and maxHeight are set in OnInitialize and later used to size the popup.
	/// </summary>
	private int maxWidth;
	private int maxHeight;
	private RatingDropDownRenderer.RatingListBox rateBox = null;
	public RatingDropDownRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
	{
		base.DisableTextBox = true;
		base.DropDownButton = new GridCellComboBoxButton(this);
		base.DropDownContainer.BackColor = grid.BackColor;
		DocumentService.GetInstance();
	}
	public override void DropDownContainerShowingDropDown(object sender, CancelEventArgs e)
	{
		base.DropDownContainerShowingDropDown(sender, e);
		// The popup is as wide as the larger of the column and the widest image. It is as tall as
		// all images stacked plus one default cell height.
		base.DropDownContainer.Size = new Size(this.maxWidth, this.maxHeight + GridCellStyles.DefaultCellSize.Height);
		DocumentGrid resultsGridView = (DocumentGrid)base.Grid;
		GridStyleInfo gridStyleInfo = resultsGridView[base.CurrentCell.RowIndex, base.CurrentCell.ColIndex];
		int rating = ((FacadeDocument.DocumentRatingInfo)gridStyleInfo.CellValue).Rating;
		// Selects the cell's current rating. If that rating has no cached image, it falls back to
		// the positive rating. If neither is cached, it throws rather than leaving the list
		// without a selection.
		int index = ImageCache.GetInstance().Ids.IndexOf(rating);
		if (index < 0)
		{
			index = ImageCache.GetInstance().Ids.IndexOf(DocumentRatingConsts.POSITIVE_RATING);
		}
		if (index < 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
		this.rateBox.SelectedIndex = index;
	}
	public override void DropDownContainerShowedDropDown(object sender, EventArgs args)
	{
		((PopupControlContainer)base.DropDownContainer).FocusParent();
		base.NotifyShowedDropDown();
	}
	public override void DropDownContainerCloseDropDown(object sender, PopupClosedEventArgs args)
	{
		base.DropDownContainerCloseDropDown(sender, args);
		DocumentGrid resultsGridView = (DocumentGrid)base.Grid;
		// Refreshes the current cell after the popup closes, so it redraws with any rating that
		// was committed.
		resultsGridView.UpdateCurrentCell();
	}
	protected override void InitializeDropDownContainer()
	{
		base.InitializeDropDownContainer();
		if (base.DropDownContainer != null)
		{
			// The list is created here, once the container exists.
			// DropDownContainerShowingDropDown and OnKeyDown depend on rateBox being set.
			this.rateBox = new RatingDropDownRenderer.RatingListBox(base.Model);
			this.rateBox.BorderStyle = BorderStyle.FixedSingle;
			this.rateBox.Dock = DockStyle.Fill;
			base.DropDownContainer.Controls.Add(this.rateBox);
		}
	}
	protected override void OnInitialize(int rowIndex, int colIndex)
	{
		// Recomputed each time a cell is initialized, because column widths can differ.
		this.maxWidth = Math.Max(base.Grid.GetColWidth(colIndex), ImageCache.GetInstance().MaxWidth);
		this.maxHeight = ImageCache.GetInstance().TotalHeight;
	}
	protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
	{
		try
		{
			// Buttons appear only on the current cell. Other cells get the button's width back in
			// OnLayout.
			style.ShowButtons = GridShowButtons.ShowCurrentCell;
			Region clip = g.Clip;
			Rectangle rectangle = clientRectangle;
			if (!rectangle.IsEmpty)
			{
				RatingCellModelBase cellModel = (RatingCellModelBase)style.CellModel;
				SolidBrush back = new SolidBrush(style.BackColor);
				g.FillRectangle(back, rectangle);
				back.Dispose();
				int rating = ((FacadeDocument.DocumentRatingInfo)style.CellValue).Rating;
				// Clips to the cell so that wide content cannot paint over its neighbours. The
				// original clip is restored afterwards.
				g.SetClip(clientRectangle);
				Image image = ImageCache.GetInstance().GetImage(rating);
				if (image != null)
				{
					int x = rectangle.X + (rectangle.Width - image.Width) / 2;
					g.DrawImage(image, new Rectangle(x, rectangle.Y, image.Width, image.Height));
				}
				else
				{
					// When the rating has no image, a cell that shows buttons draws the
					// positive-rating image. Any other cell draws every cached image side by side.
					if (this.OnQueryShowButtons(rowIndex, colIndex, style))
					{
						image = ImageCache.GetInstance().GetImage(DocumentRatingConsts.POSITIVE_RATING);
						int buttonX = rectangle.X + (rectangle.Width - image.Width) / 2;
						g.DrawImage(image, new Rectangle(buttonX, rectangle.Y, image.Width, image.Height));
					}
					else
					{
						int totalWidth = ImageCache.GetInstance().TotalWidth;
						// Centers the whole strip. For example, a 100-pixel cell with TotalWidth
						// 60 starts the strip at X + 20. Each image is drawn at a running offset.
						int left = rectangle.X + (rectangle.Width - totalWidth) / 2;
						Rectangle strip = new Rectangle(left, rectangle.Y, totalWidth, ImageCache.GetInstance().MaxHeight);
						int offset = 0;
						foreach (int code in ImageCache.GetInstance().Ids)
						{
							Image imageByCode = ImageCache.GetInstance().GetImage(code);
							g.DrawImage(imageByCode, new Point(strip.X + offset, strip.Y));
							offset += imageByCode.Width;
						}
					}
				}
				g.Clip = clip;
			}
			clip.Dispose();
		}
		catch (Exception ex)
		{
			// Logs the message and then rethrows, so the grid's own error handling still sees the
			// failure.
			TraceLogger.GetInstance().LogError(ex.Message);
			throw;
		}
	}
	protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
	{
		Rectangle result = base.OnLayout(rowIndex, colIndex, style, innerBounds, buttonsBounds);
		// Forces the model's preferred height. For any cell that is not current, the button-bar
		// width is added, because no button is drawn there.
		result.Height = ((RatingCellModelBase)base.Model).PreferredCellHeight;
		if (!base.CurrentCell.HasCurrentCellAt(rowIndex, colIndex))
		{
			int width = result.Width;
			Size buttonBarSize = base.Model.ButtonBarSize;
			result.Width = width + buttonBarSize.Width;
		}
		return result;
	}
	protected override void OnKeyDown(KeyEventArgs args)
	{
		base.OnKeyDown(args);
		// Acts only while the popup is open, no modifier keys are held, and the base class has not
		// already handled the key.
		bool isNavigating = !args.Handled && this.IsDroppedDown && Control.ModifierKeys == Keys.None;
		if (isNavigating)
		{
			int index = this.rateBox.SelectedIndex;
			switch (args.KeyCode)
			{
			case Keys.Down:
				index++;
				args.Handled = true;
				break;
			case Keys.Up:
				index--;
				args.Handled = true;
				break;
			case Keys.Return:
				this.commitValue();
				return;
			}
			// Clamps to the list. For example, with 3 items and the selection on 2, Down gives 3,
			// which is clamped back to 2. With the selection on 0, Up gives -1, which becomes 0.
			if (index != this.rateBox.SelectedIndex)
			{
				if (index >= this.rateBox.Items.Count)
				{
					index = this.rateBox.Items.Count - 1;
				}
				else
				{
					if (index < 0)
					{
						index = 0;
					}
				}
				this.rateBox.SetSelected(index, true);
			}
		}
	}
	private void commitValue()
	{
		// Maps the selected image back to its rating id. The negative rating runs
		// ThreeStarRatingCommand and the positive rating runs TwoStarRatingCommand. Any other
		// rating runs no command, but the cell is still deactivated.
		int rating = ImageCache.GetInstance().FindKey((Image)this.rateBox.SelectedItem);
		RatingCommand actionBase = null;
		if (rating == DocumentRatingConsts.NEGATIVE_RATING)
		{
			actionBase = (RatingCommand)CommandRegistry.ActiveFlags().GetPlugin(typeof(ThreeStarRatingCommand));
		}
		else if (rating == DocumentRatingConsts.POSITIVE_RATING)
		{
			actionBase = (RatingCommand)CommandRegistry.ActiveFlags().GetPlugin(typeof(TwoStarRatingCommand));
		}
		if (actionBase != null)
		{
			actionBase.Perform(base.Grid);
		}
		base.CurrentCell.Deactivate(true);
	}
}

/// <summary>
/// Grid layout for document results. It builds custom cell models for selected columns, keeps sort
/// settings, and changes abstracts using each document's match terms.
/// </summary>
public class DocumentGrid2 : DocumentGrid
{
	protected override int[] RowSpacingTemplate
	{
		get
		{
			// A new array is built on every read, so callers cannot change the template that later
			// calls return.
			return new int[]
			{
				0,
				0,
				0,
				0,
				0,
				10
			};
		}
	}
	protected override object[] LayoutTemplate
	{
		get
		{
			// Eight integer entries come first, followed by the strings that DocumentGrid
			// consumes.
			return new object[]
			{
				36,
				26,
				175,
				60,
				6,
				62,
				55,
				55,
				StringDecoder.Decode("t"),
				StringDecoder.Decode("\u0013954\u00134<5"),
				StringDecoder.Decode("\u000E3.6?\u00134<5"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\u0008;.34=\u00134<5"),
				StringDecoder.Decode("\u0008;41"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\t5/(9?"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("t"),
				StringDecoder.Decode("\u001B8).(;9."),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("t"),
				StringDecoder.Decode("\u000E?(7)`"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\u0017;.92\u000E?(7)"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("t"),
				StringDecoder.Decode("\t5/(9?\u001659;.354"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("t"),
				"",
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\u0013=45(?`"),
				StringDecoder.Decode("\u0013=45(?\u0016341"),
				StringDecoder.Decode("\u0013=45(?\t3.?")
			};
		}
	}
	protected override string[] HeaderTemplate
	{
		get
		{
			// Eight header entries.
			return new string[]
			{
				StringDecoder.Decode("\u000E3.6?\u00134<5"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\u0008;.34=\u00134<5"),
				StringDecoder.Decode("\u0008;41"),
				StringDecoder.Decode("w"),
				StringDecoder.Decode("\t5/(9?"),
				StringDecoder.Decode("w")
			};
		}
	}
	private static string rtfHeader;
	protected override IDictionary CreateColumnHeaderTips()
	{
		// Starts from the base mapping and replaces the value stored under one column key.
		IDictionary dictionary = base.CreateColumnHeaderTips();
		dictionary[StringDecoder.Decode("\u0008;41")] = "";
		return dictionary;
	}
	protected override IDictionary CreateToolTipMapping()
	{
		IDictionary dictionary = base.CreateToolTipMapping();
		dictionary[StringDecoder.Decode("\u0008;.34=\u00134<5")] = "";
		return dictionary;
	}
	protected override IGridColumnFormatter CreateModel(string propertyName)
	{
		// The property name is matched exactly. A name that is null or unmatched falls through to
		// the base model.
		if (propertyName != null)
		{
			if (propertyName == StringDecoder.Decode("\u000E?(7)`"))
			{
				return new RatingCellModel(base.Model);
			}
			if (propertyName == StringDecoder.Decode("\u0017;.92\u000E?(7)"))
			{
				return new GridCellStyles.StaticCell(base.Model);
			}
			if (propertyName == StringDecoder.Decode("\u0008;41"))
			{
				return new GridCellStyles.RightAlignedStaticCell(base.Model);
			}
			if (propertyName == StringDecoder.Decode("\u001B8).(;9."))
			{
				return new AutoHeightRichTextCell(base.Model);
			}
			if (propertyName == StringDecoder.Decode("\t5/(9?\u001659;.354"))
			{
				return new SourceCellModel(base.Model);
			}
		}
		return base.CreateModel(propertyName);
	}
	/// <summary>
	/// Initial sort is ascending on the column key passed here. LoadGridSettings can replace it
	/// later.
	/// </summary>
	public DocumentGrid2(IList documents) : base(documents, ListSortDirection.Ascending, StringDecoder.Decode("\u0008;41"))
	{
	}
	public override void RemoveDocument(FacadeDocument document)
	{
		base.RemoveDocument(document);
	}
	public override void Reset(IList documents, Hashtable gridSettings)
	{
		// Abstracts are rewritten before base.Reset, so the base class receives the changed text.
		for (int i = 0; i < documents.Count; i++)
		{
			this.addHiliteTagsToAbstract((FacadeDocument)documents[i]);
		}
		base.Reset(documents, gridSettings);
	}
	public override void UpdateDocument(FacadeDocument document)
	{
		ValidationException.RequireNonNull(new object[] { document });
		this.addHiliteTagsToAbstract(document);
		base.UpdateDocument(document);
	}
	public override void SaveGridSettings(Hashtable gridSettings)
	{
		ValidationException.RequireNonNull(new object[] { gridSettings });
		// These two keys must match the ones read in LoadGridSettings.
		gridSettings[StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001956")] = this.sortColumn;
		gridSettings[StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001E3(?9.354")] = this.sortDirection;
	}
	protected override void LoadGridSettings(Hashtable gridSettings)
	{
		ValidationException.RequireNonNull(new object[] { gridSettings });
		if (gridSettings.ContainsKey(StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001956")))
		{
			// The stored values are cast back to a string and a ListSortDirection. Missing entries
			// fall back to ID_ABSTRACT_KEY and Ascending.
			this.sortColumn = (string)gridSettings[StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001956")];
		}
		else
		{
			this.sortColumn = ID_ABSTRACT_KEY;
		}
		if (gridSettings.ContainsKey(StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001E3(?9.354")))
		{
			this.sortDirection = (ListSortDirection)gridSettings[StringDecoder.Decode("\t?;(92\u001E59/7?4.\u001D(3>\u0005)5(.\u001E3(?9.354")];
		}
		else
		{
			this.sortDirection = ListSortDirection.Ascending;
		}
	}
	protected override void OnMouseDown(MouseEventArgs args)
	{
		try
		{
			Point point = new Point(args.X, args.Y);
			int row;
			int col;
			// A click outside every cell clears the context menu and skips the base handling.
			if (!base.PointToRowCol(point, out row, out col))
			{
				this.ContextMenu = null;
			}
			else
			{
				base.OnMouseDown(args);
			}
		}
		catch (Exception ex)
		{
			// The exception is passed to ExceptionManager and rethrown only when it is not handled
			// there.
			bool notHandled = !ExceptionManager.RaiseExceptionCatched(this, ex);
			if (notHandled)
			{
				throw;
			}
		}
	}
	protected override void AddDocumentsToGrid(ArrayList documents)
	{
		// Here the base class adds the documents first, and only then are their abstracts
		// rewritten.
		base.AddDocumentsToGrid(documents);
		foreach (FacadeDocument facadeDocument in documents)
		{
			this.addHiliteTagsToAbstract(facadeDocument);
		}
	}
	private void addHiliteTagsToAbstract(FacadeDocument document)
	{
		ArrayList terms = new ArrayList();
		// MatchTerms is split on commas and each piece is trimmed. For example, "foo, bar baz"
		// gives "foo" and "bar baz". An empty piece, as in "a,,b", stays in the list. A null or
		// empty MatchTerms gives no terms.
		if (document != null && document.MatchTerms != null && !document.MatchTerms.Equals(string.Empty))
		{
			string matchTerms = document.MatchTerms;
			ArrayList parts = new ArrayList(matchTerms.Split(new char[]
			{
				','
			}));
			for (int i = 0; i < parts.Count; i++)
			{
				parts[i] = ((string)parts[i]).Trim();
			}
			terms.AddRange(parts);
		}
		document.Abstract = this.addHiliteTagsToAbstract(document.Abstract, terms);
	}
	/// <summary>
	/// Each term becomes a case-insensitive regular expression applied to the result of the
	/// previous term. With no terms, only the RTF wrapping from getHiliteableText changes the text.
	/// </summary>
	private string addHiliteTagsToAbstract(string richText, IList terms)
	{
		string text = this.getHiliteableText(richText);
		string text2 = StringDecoder.Decode("re`\u0006)&!\u00068z&'sp");
		string text3 = "";
		for (int i = 0; i < terms.Count; i++)
		{
			string input = (string)terms[i];
			// Matches a literal backslash followed by an asterisk in the term.
			input = Regex.Replace(input, "\\\\\\*", StringDecoder.Decode("\u0006~|"));
			input = Regex.Replace(input, StringDecoder.Decode("\u0006)"), text2);
			input = StringDecoder.Decode("r") + input + StringDecoder.Decode("s");
			// The lookbehind requires one of ; , tab, space, ( ) [ ] just before the match. A term
			// at the very start of the text, with no character before it, cannot match.
			input = "(?<=[;,\t \\(\\)\\[\\]])" + input + StringDecoder.Decode("reg\u0001\u0004;w \u001Bw\0\u0007&~s");
			Regex regex = new Regex(input, RegexOptions.IgnoreCase);
			text = regex.Replace(text, text3);
		}
		return text;
	}
	private string getHiliteableText(string richText)
	{
		string result;
		// Valid RTF passes through unchanged. Anything else is wrapped between rtfHeader and a
		// closing suffix.
		if (RichTextPaint.IsValidRtf(richText))
		{
			result = richText;
		}
		else
		{
			result = DocumentGrid2.rtfHeader + richText + StringDecoder.Decode("''");
		}
		return result;
	}
	static DocumentGrid2()
	{
		// Built once, when the type is first used, from RegularFont10. The size is the point size
		// doubled, so 10 pt gives "20". A later change to that font is not reflected.
		DocumentGrid2.rtfHeader = string.Concat(new string[]
		{
			"b",
			FormStyler.RegularFont10.FontFamily.Name,
			StringDecoder.Decode("z"),
			FormStyler.RegularFont10.Name,
			"b",
			(FormStyler.RegularFont10.SizeInPoints * 2f).ToString(),
			StringDecoder.Decode("z")
		});
	}
}

#region GridModels

/// <summary>
/// Static cell that reports a width given to its constructor and a height of 10, whatever its
/// content.
/// </summary>
public class PreferredSizeCellModel : GridCellStyles.StaticCell
{
    private int width;
    private int height = 10;

    public PreferredSizeCellModel(Syncfusion.Windows.Forms.Grid.GridModel grid, int width)
        : base(grid)
    {
        this.width = width;
    }

    public override int PreferredCellWidth
    {
        get
        {
            return width;
        }
    }

    public override int PreferredCellHeight
    {
        get
        {
            return height;
        }
    }
}

#endregion

#region Cell Types / Styles

/// <summary>
/// Static cell for a document's source. It shows a URI, with the file size in kilobytes when one is
/// known.
/// </summary>
public class SourceCellModel : GridCellStyles.StaticCell
{
    public SourceCellModel(Syncfusion.Windows.Forms.Grid.GridModel grid)
        : base(grid)
    {
    }

    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
        return new GridStaticCellRenderer(control, this);
    }

    public override void Format(GridBoundColumn column)
    {
        base.Format(column);
        Object[] args = new Object[] { column };
        ValidationException.RequireNonNull(args);
        // Every source column gets hyperlinkColor as its text color.
        column.StyleInfo.TextColor = hyperlinkColor;
    }

    public override string GetFormattedText(GridStyleInfo style, Object value, int textInfo)
    {
        // The value argument is ignored, and the text comes from the style's cell value.
        return getTooltipText(style);
    }

    protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds bounds)
    {
        Object[] args = new Object[] { style };
        ValidationException.RequireNonNull(args);
        if (!(style.CellValue is string))
        {
            // When the value is not a string, the display text is placed in style.Text before the
            // base class measures it, so the size fits what is shown.
            style.Text = getTooltipText(style);
        }

        return base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, bounds);
    }

    private string getTooltipText(GridStyleInfo style)
    {
        Object[] args = new Object[] { style };
        ValidationException.RequireNonNull(args);
        string tooltipText = string.Empty;
        if (style.CellValue is FacadeDocument.DocumentSourceInfo)
        {
            FacadeDocument.DocumentSourceInfo sourceInfo = (FacadeDocument.DocumentSourceInfo)style.CellValue;
            if (!sourceInfo.HasFileSize)
            {
                tooltipText = sourceInfo.Uri.ToString();
            }
            else
            {
                // Rounds up to whole kilobytes. For example, 1500 bytes is 1500 / 1024 = 1.46,
                // which gives 2.
                double filesizekb = Math.Ceiling(sourceInfo.Size / 1024d);
                tooltipText = sourceInfo.Uri.ToString() + StringDecoder.Decode("zwz") + filesizekb.ToString(StringDecoder.Decode("yvj")) + StringDecoder.Decode("z\u0011\u0018");
            }
        }
        else
        {
            if (style.CellValue is Uri)
            {
                Uri uri = (Uri)style.CellValue;
                tooltipText = uri.ToString();
            }
            else
            {
                // A value of any other type gives string.Empty.
                if (style.CellValue is string)
                {
                    tooltipText = (string)style.CellValue;
                }
            }
        }

        return tooltipText;
    }

    static Color hyperlinkColor = Color.Green;
}

/// <summary>
/// Title cell that stays read-only until EnableTextEditing is called. It renames the document on
/// save and keeps arrow keys from leaving the cell when all of its text is selected.
/// </summary>
public class TitleTextBoxRenderer : GridTextBoxCellRenderer
{
    private Keys lastKeyCode = Keys.None;
    private bool lastShift = false;
    public TitleTextBoxRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
    {
        base.DisableTextBox = true;
    }

    public void EnableTextEditing()
    {
        // The text is read before the text box is enabled and written back after, so the cell
        // keeps its text across the switch.
        string tmp = this.ControlText;

        base.DisableTextBox = false;
        this.ControlText = tmp;
    }

    protected override bool OnSaveChanges()
    {
        DocumentService service = DocumentService.GetInstance();
        DocumentGrid resultsView = (DocumentGrid)base.Grid;
        string newTitle = TextBoxText;
        FacadeDocument.DocumentTitleInfo title = resultsView[base.CurrentCell.RowIndex, base.CurrentCell.ColIndex].CellValue as FacadeDocument.DocumentTitleInfo;
        // A rename happens only for a title value whose text has changed and whose new name
        // TryResolveLocation accepts. Otherwise a dialog shows the reason. The method returns true
        // in every case.
        if (title != null && !title.Title.Equals(TextBoxText))
        {
            string invalidMsg = null;
            if (service.TryResolveLocation(newTitle, out invalidMsg))
            {
                service.RenameDocument(CommandRegistry.ActiveFlags(), title.Uid, newTitle);
            }
            else
            {
				MessageDialog cdLgErr = new MessageDialog(invalidMsg, StringDecoder.Decode(""));
				cdLgErr.ShowDialog(base.Grid);
				cdLgErr.Dispose();
            }
        }

        return true;
    }

    protected override void OnDraw(Graphics g, System.Drawing.Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
    {
        FacadeDocument.DocumentTitleInfo titleInfo = style.CellValue as FacadeDocument.DocumentTitleInfo;
        if (titleInfo != null)
        {
            // PDF sources are drawn in the visited-link color and all other sources in blue. The
            // color is set before the base class draws.
            if (SourceValidator.IsPdf(titleInfo.SourceUri))
            {
                style.TextColor = FormStyler.VisitedLinkColor;
            }
            else
            {
                style.TextColor = FormStyler.BlueLinkColor;
            }
        }

        base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
    }

    #region overrides

    protected override bool OnStartEditing()
    {
        base.TextBox.SelectAll();
        base.Grid.Cursor = Cursors.IBeam;
        return base.OnStartEditing ();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // The key and Shift state are stored for OnDeactivating, which runs later for the same
        // key.
        lastKeyCode = e.KeyCode;
        lastShift = e.Shift;
        base.OnKeyDown(e);
    }

    protected override bool OnDeactivating()
    {
        bool Cancel = false;

        // For an arrow key with all the text selected and no Shift, only the selection collapses.
        // Right moves the caret to the end, and Left moves it to one character before the end, so
        // a length of 5 gives 4 and empty text gives 0. Up and Down only clear the selection. The
        // cell then stays active and the base class is not called.
        if (lastKeyCode == Keys.Left ||
            lastKeyCode == Keys.Right ||
            lastKeyCode == Keys.Up ||
            lastKeyCode == Keys.Down)
        {
            if (base.IsEditing && base.TextBox.SelectionLength == base.TextBox.TextLength && !lastShift)
            {
                base.TextBox.SelectionLength = 0;
                if (lastKeyCode == Keys.Right)
                {
                    base.TextBox.SelectionStart = base.TextBox.TextLength;
                }
                else if (lastKeyCode == Keys.Left)
                {
                    base.TextBox.SelectionStart = Math.Max(0, base.TextBox.TextLength - 1);
                }
            }
            // The key is cleared so the next deactivation that no key caused goes to the base
            // class.
            lastKeyCode = Keys.None;
        }
        else
        {
            Cancel = base.OnDeactivating();
        }

        return Cancel;
    }

    protected override void OnEditingComplete()
    {
        base.DisableTextBox = true; //so as not to interfere with clicking on files below

        base.OnEditingComplete();
    }

    #endregion
}

#endregion

/// <summary>
/// Base panel that builds its controls through virtual hooks, owns a tooltip, and shows a help
/// topic on F1.
/// </summary>
public class HelpAwarePanel : UserControl
{
    public HelpAwarePanel()
        : this(DefaultPanelSize)
    {
    }
    protected HelpAwarePanel(Size initialSize)
    {
        // The hooks run in a fixed order, before the tooltip and the styling. Overrides run before
        // the derived constructor body, so they must not depend on anything that body sets.
        InitializeComponent();
        InitializeSizedComponent(initialSize);
        InitializeActions();

        this.InitializeToolTip();
        FormStyler.ApplyFlatStyle(this);
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.DisposeToolTip();

            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    protected virtual void InitializeComponent()
    {
    }

    protected virtual void InitializeSizedComponent(Size panelSize)
    {
    }

    protected virtual void InitializeActions()
    {
    }

    /// <summary>
    /// Add tooltips for all controls you want to provide tooltip for.
    /// </summary>
    /// <param name="panelToolTip">the panel's <see cref="ToolTip">ToolTip</see>.</param>
    protected virtual void AddToolTips(ToolTip panelToolTip)
    {
    }

    /// <summary>
    /// Returns the help topic of this panel.
    /// </summary>
    protected virtual string GetPanelHelp()
    {
        return string.Empty;
    }

    protected sealed override void OnHelpRequested(HelpEventArgs hevent)
    {
        // The help file path comes from AppStrings.StartupFolderPath and the topic from
        // GetPanelHelp. Marking the event handled keeps it from reaching parent controls.
        Help.ShowHelp(this, AppStrings.StartupFolderPath,
                      System.Windows.Forms.HelpNavigator.Topic,
                      this.GetPanelHelp());
        hevent.Handled = true;
        base.OnHelpRequested(hevent);
    }

    private void DisposeToolTip()
    {
        if (null != panelToolTip)
        {
            panelToolTip.Dispose();
            panelToolTip = null;
        }
    }

    private void InitializeToolTip()
    {
        // Any previous tooltip is disposed, so a repeated call does not leak one.
        if (null != panelToolTip)
        {
            panelToolTip.Dispose();
        }

        panelToolTip = new ToolTip();
        // AutomaticDelay also resets the other delays. AutoPopDelay and ReshowDelay are therefore
        // set after it, so their values stay. ShowAlways shows tips even when the form is not
        // active.
        panelToolTip.AutomaticDelay = 1000;
        panelToolTip.AutoPopDelay = 6000;
        panelToolTip.ReshowDelay = 250;
        panelToolTip.ShowAlways = true;

        //..on the derived class...
        AddToolTips(panelToolTip);
    }

    protected ulong GetNodeId()
    {
        return nodeId;
    }

    protected void SetNodeId(ulong value)
    {
        nodeId = value;
    }

    /// <summary>
    /// A nodeId of 0 means no node is assigned.
    /// </summary>
    protected bool HasNode()
    {
        return nodeId != 0;
    }

    protected System.ComponentModel.Container components = null;
    private System.Windows.Forms.ToolTip panelToolTip = null;
    private ulong nodeId = 0;

    /// <summary>
    /// Size used by the parameterless constructor.
    /// </summary>
    private static readonly Size DefaultPanelSize = new Size(300, 348);
}
