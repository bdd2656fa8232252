using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// A grid of documents. Each document is a record of rows laid out by the templates: LayoutTemplate holds the
/// column widths and then, row by row, the keys of the cells (a row mark starts a row, a span mark widens the
/// cell before it by a column); a key names the FacadeDocument property the cell shows, any other key shows as
/// a label. RowSpacingTemplate gives the record rows' heights (0: as high as their content needs); entries past
/// the layout's rows add spacer rows. HeaderTemplate lays out the header row the same way. CreateModel gives
/// the cell model of each key that names a property; labels are static cells.
/// A click on a header sorts by its column; the sort and the column widths are kept in the view's settings
/// (the Hashtable handed to Reset), under keys of the grid's type, so that the grids of one view keep their own.
/// A click or an arrow key selects whole documents; Enter or a double click opens the selected document.
/// </summary>
public partial class DocumentGrid : GridControl
{
	private static readonly string RowMark = StringDecoder.Decode("t");
	private static readonly string SpanMark = StringDecoder.Decode("w");
	private const string HeaderCellType = "DocumentGrid.Header";
	private const string SpacerCellType = "DocumentGrid.Spacer";

	protected string sortColumn;
	protected ListSortDirection sortDirection;

	private readonly string defaultSortColumn;
	private ArrayList documents;
	private Hashtable gridSettings;
	private bool selectionAttached;
	private bool filling;

	private bool laidOut;
	private int[] layoutWidths;
	private ArrayList layoutRows;
	private ArrayList headerCells;
	private int[] rowSpacing;
	private int recordRows;
	private Hashtable formatters;
	private Hashtable columns;
	private IDictionary headerTips;
	private IDictionary toolTipMapping;

	/// <summary>A grid of a folder's documents, sorted by title.</summary>
	public DocumentGrid(ArrayList documents)
		: this(documents, ListSortDirection.Ascending, "TitleInfo")
	{
	}

	public DocumentGrid(IList documents, ListSortDirection direction, string sortColumn)
	{
		this.documents = new ArrayList(documents);
		this.sortColumn = sortColumn;
		this.sortDirection = direction;
		defaultSortColumn = sortColumn;
		BeginUpdate();
		Properties.RowHeaders = false;
		Properties.DisplayHorzLines = false;
		Properties.DisplayVertLines = false;
		Properties.BackgroundColor = SystemColors.Window;
		BorderStyle = BorderStyle.Fixed3D;
		AllowSelection = GridSelectionFlags.Row | GridSelectionFlags.Multiple | GridSelectionFlags.Shift | GridSelectionFlags.Keyboard | GridSelectionFlags.AlphaBlend;
		ListBoxSelectionMode = SelectionMode.MultiExtended;
		ResizeColsBehavior = GridResizeCellsBehavior.ResizeAll | GridResizeCellsBehavior.OutlineHeaders;
		ResizeRowsBehavior = GridResizeCellsBehavior.None;
		Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.None;
		Model.Options.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.HideAlways;
		CellModels.Add(HeaderCellType, new GridSortColumnHeaderCellModel(Model));
		CellModels.Add(SpacerCellType, new GridStaticCellModel(Model));
		EndUpdate();
	}

	#region Templates

	/// <summary>The heights of a record's rows; 0 for a row as high as its content needs.</summary>
	protected virtual int[] RowSpacingTemplate
	{
		get
		{
			return new int[] { 0, 6 };
		}
	}

	/// <summary>The column widths, then the record's rows of cell keys.</summary>
	protected virtual object[] LayoutTemplate
	{
		get
		{
			return new object[]
			{
				300,
				62,
				130,
				200,
				RowMark,
				"TitleInfo",
				"RatingInfo",
				"DateTime",
				"Source"
			};
		}
	}

	/// <summary>The keys of the header cells.</summary>
	protected virtual string[] HeaderTemplate
	{
		get
		{
			return new string[]
			{
				"TitleInfo",
				"RatingInfo",
				"DateTime",
				"Source"
			};
		}
	}

	/// <summary>The tips of the header cells by key; none here.</summary>
	protected virtual IDictionary CreateColumnHeaderTips()
	{
		return new Hashtable();
	}

	/// <summary>
	/// The tips of the cells by key: each names the FacadeDocument property whose value is the tip; a blank
	/// entry means no tip. A title's tip is the document's location.
	/// </summary>
	protected virtual IDictionary CreateToolTipMapping()
	{
		Hashtable mapping = new Hashtable();
		mapping["TitleInfo"] = "SourceLocation";
		return mapping;
	}

	/// <summary>
	/// The cell model of a key: numbers stand at the right, other values and labels are static cells; the
	/// cells that need the main window's renderers (title and rating) come from CreateWindowCellModel.
	/// </summary>
	protected virtual IGridColumnFormatter CreateModel(string propertyName)
	{
		IGridColumnFormatter model = null;
		CreateWindowCellModel(ValueType(propertyName), ref model);
		if (model != null)
		{
			return model;
		}
		Type type = ValueType(propertyName);
		if (type == typeof(int) || type == typeof(double) || type == typeof(ulong))
		{
			return new GridCellStyles.RightAlignedStaticCell(Model);
		}
		return new GridCellStyles.StaticCell(Model);
	}

	/// <summary>Gives the model of the cells whose renderers belong to the main window, by value type.</summary>
	partial void CreateWindowCellModel(Type valueType, ref IGridColumnFormatter model);

	/// <summary>The column the grid sorts by when its settings keep none: the one it was made with.</summary>
	protected string ID_ABSTRACT_KEY
	{
		get
		{
			return defaultSortColumn;
		}
	}

	#endregion

	#region Layout

	/// <summary>A cell of the layout: its key, its first column and the columns it spans.</summary>
	private class Placement
	{
		internal readonly string Key;
		internal readonly int Col;
		internal int Span = 1;

		internal Placement(string key, int col)
		{
			Key = key;
			Col = col;
		}
	}

	/// <summary>Reads the templates into the grid's columns, record rows, header and cell models, once.</summary>
	private void EnsureLayout()
	{
		if (laidOut)
		{
			return;
		}
		laidOut = true;
		object[] layout = LayoutTemplate;
		int index = 0;
		ArrayList widths = new ArrayList();
		while (index < layout.Length && layout[index] is int)
		{
			widths.Add(layout[index++]);
		}
		layoutWidths = (int[])widths.ToArray(typeof(int));
		layoutRows = new ArrayList();
		for (; index < layout.Length; index++)
		{
			string key = (string)layout[index];
			if (key == RowMark || layoutRows.Count == 0)
			{
				layoutRows.Add(new ArrayList());
			}
			if (key != RowMark)
			{
				Place((ArrayList)layoutRows[layoutRows.Count - 1], key);
			}
		}
		headerCells = new ArrayList();
		foreach (string key in HeaderTemplate)
		{
			Place(headerCells, key);
		}
		rowSpacing = RowSpacingTemplate;
		recordRows = Math.Max(1, Math.Max(layoutRows.Count, rowSpacing.Length));
		headerTips = CreateColumnHeaderTips();
		toolTipMapping = CreateToolTipMapping();

		int colCount = layoutWidths.Length;
		foreach (ArrayList row in layoutRows)
		{
			colCount = Math.Max(colCount, RowWidth(row));
		}
		formatters = new Hashtable();
		columns = new Hashtable();
		BeginUpdate();
		ColCount = colCount;
		for (int col = 1; col <= layoutWidths.Length; col++)
		{
			ColWidths[col] = layoutWidths[col - 1];
		}
		foreach (ArrayList row in layoutRows)
		{
			foreach (Placement cell in row)
			{
				if (formatters.ContainsKey(cell.Key))
				{
					continue;
				}
				IGridColumnFormatter formatter = ValueType(cell.Key) == null ? new GridCellStyles.StaticCell(Model) : CreateModel(cell.Key);
				CellModels.Add(CellType(cell.Key), (GridCellModelBase)formatter);
				GridBoundColumn column = new GridBoundColumn();
				column.StyleInfo.CellType = CellType(cell.Key);
				formatter.Format(column);
				formatters[cell.Key] = formatter;
				columns[cell.Key] = column;
			}
		}
		EndUpdate();
	}

	/// <summary>Adds a key to a row of the layout: the span mark widens the cell before it.</summary>
	private void Place(ArrayList row, string key)
	{
		if (key == SpanMark && row.Count > 0)
		{
			((Placement)row[row.Count - 1]).Span++;
		}
		else
		{
			row.Add(new Placement(key, RowWidth(row) + 1));
		}
	}

	private static int RowWidth(ArrayList row)
	{
		if (row.Count == 0)
		{
			return 0;
		}
		Placement last = (Placement)row[row.Count - 1];
		return last.Col + last.Span - 1;
	}

	private static string CellType(string key)
	{
		return "DocumentGrid." + key;
	}

	/// <summary>The type of the FacadeDocument property of that name; null for a label.</summary>
	private static Type ValueType(string key)
	{
		PropertyInfo property = string.IsNullOrEmpty(key) ? null : typeof(FacadeDocument).GetProperty(key);
		return property == null ? null : property.PropertyType;
	}

	/// <summary>What a cell of the key shows for the document: the property's value, or the key as a label.</summary>
	private static object ValueOf(FacadeDocument document, string key)
	{
		PropertyInfo property = string.IsNullOrEmpty(key) ? null : typeof(FacadeDocument).GetProperty(key);
		return property == null ? (object)key : property.GetValue(document, null);
	}

	#endregion

	#region Filling

	/// <summary>Sorts the documents and shows them again, with the same documents selected and current.</summary>
	private void SortAndFill()
	{
		ArrayList selected = GetSelectedDocumentIds();
		ulong current = CurrentDocumentId();
		SortDocuments();
		Fill(selected, current);
	}

	/// <summary>
	/// Shows the documents: the header row, then a record of rows for each document; the documents of the
	/// given ids are selected, the one of the current id holds the current cell.
	/// </summary>
	private void Fill(ArrayList selected, ulong current)
	{
		EnsureLayout();
		filling = true;
		BeginUpdate();
		try
		{
			Selections.Clear();
			RowCount = 0;
			Model.CoveredRanges.Clear();
			RowCount = documents.Count * recordRows;
			FillHeader();
			for (int index = 0; index < documents.Count; index++)
			{
				FacadeDocument document = (FacadeDocument)documents[index];
				int top = FirstRow(index);
				Model.CoveredRanges.Add(GridRangeInfo.Cells(top, 0, top + recordRows - 1, 0));
				for (int r = 0; r < recordRows; r++)
				{
					if (r < layoutRows.Count)
					{
						foreach (Placement cell in (ArrayList)layoutRows[r])
						{
							if (cell.Span > 1)
							{
								Model.CoveredRanges.Add(GridRangeInfo.Cells(top + r, cell.Col, top + r, cell.Col + cell.Span - 1));
							}
						}
					}
					else
					{
						Model.CoveredRanges.Add(GridRangeInfo.Cells(top + r, 1, top + r, ColCount));
						this[top + r, 1].CellType = SpacerCellType;
						this[top + r, 1].Enabled = false;
					}
				}
				FillRecord(index);
				if (selected.Contains(document.UID))
				{
					Selections.Add(GridRangeInfo.Rows(top, top + recordRows - 1));
				}
				if (document.UID == current)
				{
					CurrentCell.MoveTo(top, FirstCol(), GridSetCurrentCellOptions.None);
				}
			}
		}
		finally
		{
			filling = false;
			EndUpdate();
		}
		SelectionChangedByUser();
	}

	private void FillHeader()
	{
		foreach (Placement cell in headerCells)
		{
			GridStyleInfo style = this[0, cell.Col];
			style.CellValue = cell.Key;
			style.CellType = HeaderCellType;
			style.Tag = cell.Key == sortColumn ? (object)sortDirection : null;
			style.CellTipText = headerTips[cell.Key] as string;
			if (cell.Span > 1)
			{
				Model.CoveredRanges.Add(GridRangeInfo.Cells(0, cell.Col, 0, cell.Col + cell.Span - 1));
			}
		}
	}

	/// <summary>Writes a document's values into the cells of its record and sizes its rows.</summary>
	private void FillRecord(int index)
	{
		FacadeDocument document = (FacadeDocument)documents[index];
		int top = FirstRow(index);
		for (int r = 0; r < layoutRows.Count; r++)
		{
			foreach (Placement cell in (ArrayList)layoutRows[r])
			{
				ChangeCells(GridRangeInfo.Cell(top + r, cell.Col), ((GridBoundColumn)columns[cell.Key]).StyleInfo);
				GridStyleInfo style = this[top + r, cell.Col];
				style.CellValue = ValueOf(document, cell.Key);
				style.CellTipText = TipOf(document, cell.Key);
			}
		}
		SizeRecord(index);
	}

	private string TipOf(FacadeDocument document, string key)
	{
		string tipProperty = toolTipMapping[key] as string;
		if (string.IsNullOrEmpty(tipProperty) || ValueType(tipProperty) == null)
		{
			return null;
		}
		object tip = ValueOf(document, tipProperty);
		return tip == null ? null : tip.ToString();
	}

	/// <summary>Gives the record's rows their heights: fixed ones, or the height their cells need.</summary>
	private void SizeRecord(int index)
	{
		int top = FirstRow(index);
		using (Bitmap bitmap = new Bitmap(1, 1))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			for (int r = 0; r < recordRows; r++)
			{
				int height = r < rowSpacing.Length ? rowSpacing[r] : 0;
				if (height == 0 && r < layoutRows.Count)
				{
					foreach (Placement cell in (ArrayList)layoutRows[r])
					{
						IGridColumnFormatter formatter = (IGridColumnFormatter)formatters[cell.Key];
						Size size = ((GridCellModelBase)formatter).CalculatePreferredCellSize(g, top + r, cell.Col, this[top + r, cell.Col], GridQueryBounds.Height);
						height = Math.Max(height, Math.Max(formatter.PreferredCellHeight, size.Height));
					}
				}
				RowHeights[top + r] = Math.Max(1, height);
			}
		}
	}

	private int FirstRow(int index)
	{
		return 1 + index * recordRows;
	}

	private int FirstCol()
	{
		return layoutRows.Count > 0 && ((ArrayList)layoutRows[0]).Count > 0 ? ((Placement)((ArrayList)layoutRows[0])[0]).Col : 1;
	}

	private int IndexOf(ulong uid)
	{
		for (int index = 0; index < documents.Count; index++)
		{
			if (((FacadeDocument)documents[index]).UID == uid)
			{
				return index;
			}
		}
		return -1;
	}

	private ulong CurrentDocumentId()
	{
		if (!CurrentCell.HasCurrentCell || recordRows == 0)
		{
			return 0;
		}
		int index = (CurrentCell.RowIndex - 1) / recordRows;
		return index < documents.Count ? ((FacadeDocument)documents[index]).UID : 0;
	}

	#endregion

	#region Sorting and settings

	/// <summary>Puts the documents in the order of the sort column; equal ones keep their order.</summary>
	private void SortDocuments()
	{
		if (ValueType(sortColumn) == null)
		{
			return;
		}
		ArrayList order = new ArrayList();
		for (int index = 0; index < documents.Count; index++)
		{
			order.Add(index);
		}
		GridCellModelBase model = formatters == null ? null : formatters[sortColumn] as GridCellModelBase;
		ArrayList sorted = new ArrayList(documents);
		int sign = sortDirection == ListSortDirection.Descending ? -1 : 1;
		order.Sort(new DocumentComparer(sorted, sortColumn, model, sign));
		documents = new ArrayList();
		foreach (int index in order)
		{
			documents.Add(sorted[index]);
		}
	}

	/// <summary>
	/// Compares documents (by their index) on a column: comparable values of one type by themselves, others by
	/// the text their cells show; the index breaks ties.
	/// </summary>
	private class DocumentComparer : IComparer
	{
		private readonly ArrayList documents;
		private readonly string key;
		private readonly GridCellModelBase model;
		private readonly int sign;

		internal DocumentComparer(ArrayList documents, string key, GridCellModelBase model, int sign)
		{
			this.documents = documents;
			this.key = key;
			this.model = model;
			this.sign = sign;
		}

		public int Compare(object x, object y)
		{
			int a = (int)x;
			int b = (int)y;
			int result = sign * CompareValues(ValueOf((FacadeDocument)documents[a], key), ValueOf((FacadeDocument)documents[b], key));
			return result != 0 ? result : a.CompareTo(b);
		}

		private int CompareValues(object a, object b)
		{
			if (a == null || b == null)
			{
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			}
			if (a is IComparable && a.GetType() == b.GetType())
			{
				return ((IComparable)a).CompareTo(b);
			}
			return string.Compare(Text(a), Text(b), StringComparison.CurrentCultureIgnoreCase);
		}

		private string Text(object value)
		{
			if (model == null)
			{
				return value.ToString();
			}
			GridStyleInfo style = new GridStyleInfo();
			style.CellValue = value;
			return model.GetFormattedText(style, value, 0);
		}
	}

	/// <summary>A left click on a header sorts by its column, the other way round when it already does.</summary>
	protected override void OnCellClick(GridCellClickEventArgs e)
	{
		base.OnCellClick(e);
		if (e.Cancel || e.RowIndex != 0 || e.MouseEventArgs.Button != MouseButtons.Left)
		{
			return;
		}
		foreach (Placement cell in headerCells)
		{
			if (cell.Col == e.ColIndex && ValueType(cell.Key) != null)
			{
				SortByColumn(cell.Key, cell.Key == sortColumn && sortDirection == ListSortDirection.Ascending
					? ListSortDirection.Descending : ListSortDirection.Ascending);
				return;
			}
		}
	}

	private void SortByColumn(string key, ListSortDirection direction)
	{
		sortColumn = key;
		sortDirection = direction;
		SortAndFill();
		KeepSettings();
	}

	private string WidthsKey
	{
		get
		{
			return GetType().FullName + ".ColumnWidths";
		}
	}

	private string SortColumnKey
	{
		get
		{
			return GetType().FullName + ".SortColumn";
		}
	}

	private string SortDirectionKey
	{
		get
		{
			return GetType().FullName + ".SortDirection";
		}
	}

	/// <summary>Writes the sort column and direction and the column widths into the settings.</summary>
	public virtual void SaveGridSettings(Hashtable gridSettings)
	{
		ValidationException.RequireNonNull(new object[] { gridSettings });
		gridSettings[SortColumnKey] = this.sortColumn;
		gridSettings[SortDirectionKey] = this.sortDirection;
		SaveColumnWidths(gridSettings);
	}

	/// <summary>Reads the sort column and direction from the settings; without them, the grid's own.</summary>
	protected virtual void LoadGridSettings(Hashtable gridSettings)
	{
		ValidationException.RequireNonNull(new object[] { gridSettings });
		this.sortColumn = gridSettings.ContainsKey(SortColumnKey) ? (string)gridSettings[SortColumnKey] : ID_ABSTRACT_KEY;
		this.sortDirection = gridSettings.ContainsKey(SortDirectionKey) ? (ListSortDirection)gridSettings[SortDirectionKey] : ListSortDirection.Ascending;
	}

	private void SaveColumnWidths(Hashtable settings)
	{
		int[] widths = new int[ColCount];
		for (int col = 1; col <= ColCount; col++)
		{
			widths[col - 1] = ColWidths[col];
		}
		settings[WidthsKey] = widths;
	}

	private void LoadColumnWidths(Hashtable settings)
	{
		int[] widths = settings[WidthsKey] as int[];
		if (widths == null || widths.Length != ColCount)
		{
			return;
		}
		filling = true;
		for (int col = 1; col <= ColCount; col++)
		{
			ColWidths[col] = widths[col - 1];
		}
		filling = false;
	}

	/// <summary>Keeps the sort and the widths in the settings of the view the grid shows, as they change.</summary>
	private void KeepSettings()
	{
		if (gridSettings != null)
		{
			SaveGridSettings(gridSettings);
		}
	}

	/// <summary>A column width changed: the rows are sized anew and the widths kept.</summary>
	protected override void OnColWidthsChanged(GridRowColSizeChangedEventArgs e)
	{
		base.OnColWidthsChanged(e);
		if (filling || !laidOut)
		{
			return;
		}
		BeginUpdate();
		for (int index = 0; index < documents.Count; index++)
		{
			SizeRecord(index);
		}
		EndUpdate();
		if (gridSettings != null)
		{
			SaveColumnWidths(gridSettings);
		}
	}

	#endregion

	#region Documents

	/// <summary>
	/// Shows the documents of a view with the view's settings (sort, column widths); the documents shown before
	/// that are among them stay selected and current.
	/// </summary>
	public virtual void Reset(IList documents, Hashtable gridSettings)
	{
		EnsureLayout();
		ArrayList selected = GetSelectedDocumentIds();
		ulong current = CurrentDocumentId();
		this.gridSettings = gridSettings;
		if (gridSettings != null)
		{
			LoadGridSettings(gridSettings);
			LoadColumnWidths(gridSettings);
		}
		this.documents = new ArrayList(documents);
		SortDocuments();
		Fill(selected, current);
	}

	/// <summary>Builds the grid and shows its documents.</summary>
	public void Load()
	{
		EnsureLayout();
		SortAndFill();
	}

	/// <summary>Shows the new state of a document of the grid.</summary>
	public virtual void UpdateDocument(FacadeDocument document)
	{
		int index = IndexOf(document.UID);
		if (index < 0)
		{
			return;
		}
		documents[index] = document;
		if (!laidOut)
		{
			return;
		}
		BeginUpdate();
		FillRecord(index);
		EndUpdate();
		if (CurrentDocumentId() == document.UID)
		{
			CurrentCell.Refresh();
		}
	}

	/// <summary>Takes a document's record out of the grid.</summary>
	public virtual void RemoveDocument(FacadeDocument document)
	{
		int index = IndexOf(document.UID);
		if (index < 0)
		{
			return;
		}
		documents.RemoveAt(index);
		if (laidOut)
		{
			int top = FirstRow(index);
			Rows.RemoveRange(top, top + recordRows - 1);
		}
	}

	/// <summary>Adds documents (a document the grid has already is updated) in the order of the sort.</summary>
	protected virtual void AddDocumentsToGrid(ArrayList documents)
	{
		ArrayList selected = GetSelectedDocumentIds();
		ulong current = CurrentDocumentId();
		foreach (FacadeDocument document in documents)
		{
			int index = IndexOf(document.UID);
			if (index < 0)
			{
				this.documents.Add(document);
			}
			else
			{
				this.documents[index] = document;
			}
		}
		SortDocuments();
		Fill(selected, current);
	}

	/// <summary>Redraws the current cell with its document's value.</summary>
	public void UpdateCurrentCell()
	{
		CurrentCell.Refresh();
	}

	#endregion

	#region Selection

	/// <summary>The ids (ulong) of the selected documents, in the grid's order.</summary>
	public ArrayList GetSelectedDocumentIds()
	{
		ArrayList ids = new ArrayList();
		if (recordRows == 0)
		{
			return ids;
		}
		foreach (GridRangeInfo range in Selections.Ranges)
		{
			for (int index = (range.Top - 1) / recordRows; index <= (range.Bottom - 1) / recordRows && index < documents.Count; index++)
			{
				ulong uid = ((FacadeDocument)documents[index]).UID;
				if (!ids.Contains(uid))
				{
					ids.Add(uid);
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// Dragging the selected documents out of the grid hands their ids to the place they are
	/// dropped on, such as a search or folder of the tree, to move them there.
	/// </summary>
	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (e.Button == MouseButtons.Left && !new Rectangle(Point.Empty, Size).Contains(e.Location))
		{
			ArrayList ids = GetSelectedDocumentIds();
			if (ids.Count > 0)
			{
				DoDragDrop(ids, DragDropEffects.Move);
			}
		}
	}

	/// <summary>Whether documents are selected and all of them are marked to be ignored.</summary>
	public bool IsSelectionIgnored()
	{
		ArrayList ids = GetSelectedDocumentIds();
		foreach (ulong uid in ids)
		{
			if (!((FacadeDocument)documents[IndexOf(uid)]).IgnoreSite)
			{
				return false;
			}
		}
		return ids.Count > 0;
	}

	/// <summary>
	/// The grid is the document view the commands act on: from now on, selection changes update the commands,
	/// and select all (EnableOnSelectionCommand) selects all of its documents.
	/// </summary>
	public void AttachSelection()
	{
		if (!selectionAttached)
		{
			CommandRegistry.ActiveFlags().GetPlugin(typeof(EnableOnSelectionCommand)).AddAfterPerform(new UiAction.ActionHandler2(SelectAll));
		}
		selectionAttached = true;
	}

	/// <summary>The grid is no longer the document view the commands act on.</summary>
	public void DetachSelection()
	{
		if (selectionAttached)
		{
			CommandRegistry.ActiveFlags().GetPlugin(typeof(EnableOnSelectionCommand)).RemoveAfterPerform(new UiAction.ActionHandler2(SelectAll));
		}
		selectionAttached = false;
	}

	/// <summary>Selects all documents.</summary>
	private void SelectAll()
	{
		if (documents.Count > 0 && recordRows > 0)
		{
			Selections.Clear();
			Selections.Add(GridRangeInfo.Rows(1, documents.Count * recordRows));
		}
	}

	protected override void OnSelectionChanged(GridSelectionChangedEventArgs e)
	{
		base.OnSelectionChanged(e);
		if (!filling)
		{
			SelectionChangedByUser();
		}
	}

	private void SelectionChangedByUser()
	{
		if (selectionAttached)
		{
			CommandRegistry.ActiveFlags().UpdateAll();
		}
	}

	#endregion
}
