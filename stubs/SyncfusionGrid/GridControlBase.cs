// Stands in for the view of the Syncfusion grid (Syncfusion.Windows.Forms.Grid.GridControlBase): a Windows
// Forms control that draws the rows and columns of its GridModel with their styles, scrolls, keeps the current
// cell and a selection of rows, resizes rows and columns with the mouse and calls its protected hooks (cell
// click, current cell moving / activating / activated / deactivated, selection changing / changed, resizing,
// paste, draw, prepare view style, size queries, rows hidden) at the moments the real grid raises its events.
// A spanned range in column 0 (the row header) makes its rows one block: clicks and arrow keys select and move
// by blocks, as the real grid does for records shown on several rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridControlBase : Control, ISupportInitialize
	{
		private const int ResizeZone = 3;

		private readonly GridCellRendererCollection cellRenderers;
		private readonly Hashtable renderersByModel = new Hashtable();
		private readonly VScrollBar vScrollBar = new VScrollBar();
		private readonly HScrollBar hScrollBar = new HScrollBar();

		private int topRow = 1;
		private int leftOffset;
		private int updateCount;
		private bool vScrollShown;
		private bool hScrollShown;
		private int defaultColWidth = 65;
		private BorderStyle borderStyle = BorderStyle.FixedSingle;
		private bool themesEnabled;
		private GridScrollbarMode hScrollBehavior = GridScrollbarMode.Automatic;
		private GridScrollbarMode vScrollBehavior = GridScrollbarMode.Automatic;
		private GridSelectionFlags allowSelection = GridSelectionFlags.Row | GridSelectionFlags.Multiple | GridSelectionFlags.Shift | GridSelectionFlags.Keyboard | GridSelectionFlags.AlphaBlend;

		// mouse state
		private int downRow = -1;
		private int downCol = -1;
		private bool downOnCurrentCell;
		private int anchorRow = -1;
		private bool dragSelecting;
		private int panY = -1;
		private bool resizing;
		private bool resizingCols;
		private int resizeIndex;
		private int resizeOrigin;
		private int resizeStartSize;
		private int outline = -1;
		private int tipRow = -1;
		private int tipCol = -1;

		public GridControlBase()
			: this(new GridModel())
		{
		}

		internal GridControlBase(GridModel model)
		{
			Model = model;
			Model.Control = this;
			CurrentCell = new GridCurrentCell(this);
			Properties = new GridProperties(this);
			ColWidths = new GridRowColSizeCollection(this, false);
			RowHeights = new GridRowColSizeCollection(this, true);
			cellRenderers = new GridCellRendererCollection(this);
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			vScrollBar.Visible = false;
			hScrollBar.Visible = false;
			vScrollBar.Scroll += new ScrollEventHandler(OnVerticalScroll);
			hScrollBar.Scroll += new ScrollEventHandler(OnHorizontalScroll);
			Controls.Add(vScrollBar);
			Controls.Add(hScrollBar);
		}

		void ISupportInitialize.BeginInit()
		{
			BeginUpdate();
		}

		void ISupportInitialize.EndInit()
		{
			EndUpdate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CellToolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties

		public GridModel Model { get; }

		public GridCurrentCell CurrentCell { get; }

		/// <summary>The renderer of the active current cell, or null.</summary>
		public GridCellRendererBase CurrentCellRenderer
		{
			get
			{
				return CurrentCell.Renderer;
			}
		}

		public int RowCount
		{
			get
			{
				return Model.RowCount;
			}
			set
			{
				Model.RowCount = value;
			}
		}

		public int ColCount
		{
			get
			{
				return Model.ColCount;
			}
			set
			{
				Model.ColCount = value;
			}
		}

		/// <summary>The width of columns that have none of their own.</summary>
		public int DefaultColWidth
		{
			get
			{
				return defaultColWidth;
			}
			set
			{
				defaultColWidth = Math.Max(0, value);
				LayoutChanged();
			}
		}

		public GridModelSelections Selections
		{
			get
			{
				return Model.Selections;
			}
		}

		public GridModelRowColOperations Rows
		{
			get
			{
				return Model.Rows;
			}
		}

		public GridRowColSizeCollection ColWidths { get; }

		public GridRowColSizeCollection RowHeights { get; }

		public GridProperties Properties { get; }

		public GridBaseStylesMap BaseStylesMap
		{
			get
			{
				return Model.BaseStylesMap;
			}
		}

		/// <summary>The colour laid over selected rows when the selection is alpha blended.</summary>
		public Color AlphaBlendSelectionColor
		{
			get
			{
				return Color.FromArgb(64, SystemColors.Highlight);
			}
		}

		/// <summary>The style of a cell; it writes into the cell.</summary>
		public GridStyleInfo this[int rowIndex, int colIndex]
		{
			get
			{
				return Model.CellStyle(rowIndex, colIndex);
			}
		}

		/// <summary>Whether headers and check boxes are drawn flat in the system's style rather than raised.</summary>
		public bool ThemesEnabled
		{
			get
			{
				return themesEnabled;
			}
			set
			{
				themesEnabled = value;
				Invalidate();
			}
		}

		/// <summary>Whether Tab moves between cells (else it leaves the grid).</summary>
		public bool WantTabKey { get; set; } = true;

		/// <summary>Whether selected columns may be dragged elsewhere. This grid never moves columns.</summary>
		public bool AllowDragSelectedCols { get; set; }

		/// <summary>Whether dragging with the middle button scrolls the rows.</summary>
		public bool EnableIntelliMouse { get; set; }

		public GridScrollbarMode HScrollBehavior
		{
			get
			{
				return hScrollBehavior;
			}
			set
			{
				hScrollBehavior = value;
				LayoutChanged();
			}
		}

		public GridScrollbarMode VScrollBehavior
		{
			get
			{
				return vScrollBehavior;
			}
			set
			{
				vScrollBehavior = value;
				LayoutChanged();
			}
		}

		/// <summary>Whether the rows follow the scroll box while it is dragged (else when it is let go).</summary>
		public bool VerticalThumbTrack { get; set; }

		/// <summary>Whether the vertical scroll bar shows; set it to show or hide it until the next layout.</summary>
		public bool VScroll
		{
			get
			{
				return vScrollShown;
			}
			set
			{
				vScrollShown = value;
				PlaceScrollBars();
			}
		}

		/// <summary>Whether the horizontal scroll bar shows; set it to show or hide it until the next layout.</summary>
		public bool HScroll
		{
			get
			{
				return hScrollShown;
			}
			set
			{
				hScrollShown = value;
				PlaceScrollBars();
			}
		}

		public GridResizeCellsBehavior ResizeColsBehavior { get; set; } = GridResizeCellsBehavior.ResizeAll;

		public GridResizeCellsBehavior ResizeRowsBehavior { get; set; } = GridResizeCellsBehavior.ResizeAll;

		public BorderStyle BorderStyle
		{
			get
			{
				return borderStyle;
			}
			set
			{
				borderStyle = value;
				LayoutChanged();
			}
		}

		public GridSelectionFlags AllowSelection
		{
			get
			{
				return allowSelection;
			}
			set
			{
				allowSelection = value;
				Invalidate();
			}
		}

		/// <summary>How clicks select rows: one row, toggling rows, or extended with Ctrl and Shift.</summary>
		public SelectionMode ListBoxSelectionMode { get; set; } = SelectionMode.MultiExtended;

		/// <summary>Whether the current cell moves even when the cell it leaves refuses to be left.</summary>
		public bool ForceCurrentCellMoveTo { get; set; }

		public GridControllerOptions ControllerOptions { get; set; } = GridControllerOptions.ResizeCells;

		/// <summary>The tool tip that shows the cell tip text of the cell under the mouse.</summary>
		public ToolTip CellToolTip { get; } = new ToolTip();

		internal GridCellRendererCollection CellRendererCollection
		{
			get
			{
				return cellRenderers;
			}
		}

		#endregion

		#region Hooks

		/// <summary>A cell was clicked (mouse down and up on it). By default a click on the cell that was already
		/// current (not on one of its buttons) starts editing it, when the model's options say so.</summary>
		protected virtual void OnCellClick(GridCellClickEventArgs e)
		{
			if (!e.Cancel && downOnCurrentCell && e.RowIndex > 0 && e.MouseEventArgs.Button == MouseButtons.Left
				&& Model.Options.ActivateCurrentCellBehavior == GridCellActivateAction.ClickOnCell)
			{
				CurrentCell.BeginEdit();
			}
		}

		/// <summary>Asks for a row height; set Size and Handled to give one.</summary>
		protected virtual void OnQueryRowHeight(GridRowColSizeEventArgs e)
		{
		}

		/// <summary>Asks for a column width; set Size and Handled to give one.</summary>
		protected virtual void OnQueryColWidth(GridRowColSizeEventArgs e)
		{
		}

		/// <summary>Column widths were changed, by the code or with the mouse.</summary>
		protected virtual void OnColWidthsChanged(GridRowColSizeChangedEventArgs e)
		{
		}

		protected virtual void OnResizingColumns(GridResizingColumnsEventArgs e)
		{
		}

		protected virtual void OnResizingRows(GridResizingRowsEventArgs e)
		{
		}

		protected virtual void OnPasteCellText(GridPasteCellTextEventArgs e)
		{
		}

		protected virtual void OnCellDrawn(GridDrawCellEventArgs e)
		{
		}

		protected virtual void OnCurrentCellMoving(GridCurrentCellMovingEventArgs e)
		{
		}

		protected virtual void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
		{
		}

		protected virtual void OnCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e)
		{
		}

		protected virtual void OnCurrentCellActivating(GridCurrentCellActivatingEventArgs e)
		{
		}

		protected virtual void OnCurrentCellActivated(EventArgs e)
		{
		}

		protected virtual void OnRowsHidden(GridRowColHiddenEventArgs e)
		{
		}

		protected virtual void OnSelectionChanging(GridSelectionChangingEventArgs e)
		{
		}

		protected virtual void OnSelectionChanged(GridSelectionChangedEventArgs e)
		{
		}

		internal void RaiseCurrentCellMoving(GridCurrentCellMovingEventArgs e)
		{
			OnCurrentCellMoving(e);
		}

		internal void RaiseCurrentCellActivating(GridCurrentCellActivatingEventArgs e)
		{
			OnCurrentCellActivating(e);
		}

		internal void RaiseCurrentCellActivated()
		{
			OnCurrentCellActivated(EventArgs.Empty);
		}

		internal void RaiseCurrentCellDeactivated(int row)
		{
			OnCurrentCellDeactivated(new GridCurrentCellDeactivatedEventArgs(row));
		}

		internal void RaiseRowsHidden(int from, int to)
		{
			OnRowsHidden(new GridRowColHiddenEventArgs(from, to, true));
		}

		internal bool RaiseSelectionChanging()
		{
			GridSelectionChangingEventArgs e = new GridSelectionChangingEventArgs();
			OnSelectionChanging(e);
			return !e.Cancel;
		}

		internal void RaiseSelectionChanged()
		{
			OnSelectionChanged(new GridSelectionChangedEventArgs());
		}

		internal void RaiseColWidthsChanged()
		{
			OnColWidthsChanged(new GridRowColSizeChangedEventArgs());
		}

		#endregion

		#region Updates

		/// <summary>Holds back drawing and layout until the matching EndUpdate.</summary>
		public void BeginUpdate()
		{
			updateCount++;
		}

		public void EndUpdate()
		{
			if (updateCount > 0 && --updateCount == 0)
			{
				LayoutChanged();
			}
		}

		internal void LayoutChanged()
		{
			if (updateCount > 0)
			{
				return;
			}
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>Redraws the rows or cells of a range.</summary>
		public void RefreshRange(GridRangeInfo range, GridRangeOptions options)
		{
			for (int row = Math.Max(0, range.Top); row <= Math.Min(RowCount, range.Bottom); row++)
			{
				if (range.IsRows)
				{
					InvalidateRow(row);
					continue;
				}
				for (int col = Math.Max(0, range.Left); col <= Math.Min(ColCount, range.Right); col++)
				{
					if ((options & GridRangeOptions.MergeAllSpannedCells) != 0)
					{
						InvalidateCell(row, col);
					}
					else
					{
						InvalidateArea(CellBounds(row, col));
					}
				}
			}
		}

		internal void InvalidateRow(int row)
		{
			if (row < 0 || row > RowCount)
			{
				return;
			}
			Rectangle view = ViewArea;
			int top = RowTop(row);
			int height = GetRowHeight(row);
			for (int col = 0; col <= ColCount; col++)
			{
				GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
				if (covered != null && covered.Top != covered.Bottom)
				{
					Rectangle bounds = RangeBounds(covered);
					top = Math.Min(top, bounds.Top);
					height = Math.Max(height, bounds.Bottom - top);
				}
			}
			InvalidateArea(new Rectangle(view.Left, top, view.Width, height));
		}

		internal void InvalidateCell(int row, int col)
		{
			if (row > RowCount || col > ColCount)
			{
				return;
			}
			GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
			InvalidateArea(covered != null ? RangeBounds(covered) : CellBounds(row, col));
		}

		private void InvalidateArea(Rectangle area)
		{
			if (updateCount == 0 && area.Width > 0 && area.Height > 0)
			{
				Invalidate(area);
			}
		}

		/// <summary>Rows from..to left the model.</summary>
		internal void RowsRemoved(int from, int to)
		{
			CurrentCell.RowsRemoved(from, to);
			if (anchorRow > RowCount)
			{
				anchorRow = -1;
			}
		}

		#endregion

		#region Geometry

		/// <summary>The height a row shows with: its own or the default one, as the row height hook has it.</summary>
		internal int GetRowHeight(int row)
		{
			if (row < 0 || row > RowCount || Model.IsHidden(row))
			{
				return 0;
			}
			int raw = Model.RawRowHeight(row);
			GridRowColSizeEventArgs e = new GridRowColSizeEventArgs(row, raw < 0 ? DefaultRowHeight : raw);
			OnQueryRowHeight(e);
			return e.Size;
		}

		/// <summary>The width a column shows with: its own or the default one, as the column width hook has it.</summary>
		public int GetColWidth(int col)
		{
			if (col < 0 || col > ColCount || (col == 0 && !Properties.RowHeaders))
			{
				return 0;
			}
			int raw = Model.RawColWidth(col);
			GridRowColSizeEventArgs e = new GridRowColSizeEventArgs(col, raw < 0 ? (col == 0 ? 35 : defaultColWidth) : raw);
			OnQueryColWidth(e);
			return e.Size;
		}

		private int DefaultRowHeight
		{
			get
			{
				return Font.Height + 5;
			}
		}

		private int BorderWidth
		{
			get
			{
				return borderStyle == BorderStyle.Fixed3D ? 2 : (borderStyle == BorderStyle.FixedSingle ? 1 : 0);
			}
		}

		/// <summary>
		/// The area inside the border and the scroll bars, where the cells show. The real grid's border and scroll
		/// bars are drawn outside its client area, so this is the client rectangle its users see (a column sized
		/// to fill the grid takes this width).
		/// </summary>
		public new Rectangle ClientRectangle
		{
			get
			{
				return ViewArea;
			}
		}

		/// <summary>The client area without the border and the scroll bars.</summary>
		private Rectangle ViewArea
		{
			get
			{
				Rectangle area = Rectangle.Inflate(base.ClientRectangle, -BorderWidth, -BorderWidth);
				if (vScrollShown)
				{
					area.Width -= vScrollBar.Width;
				}
				if (hScrollShown)
				{
					area.Height -= hScrollBar.Height;
				}
				return area;
			}
		}

		/// <summary>The left edge of a column on the screen.</summary>
		private int ColLeft(int col)
		{
			Rectangle view = ViewArea;
			if (col == 0)
			{
				return view.Left;
			}
			return view.Left + GetColWidth(0) + ColWidths.GetTotal(1, col - 1) - leftOffset;
		}

		/// <summary>The top edge of a row on the screen; above the view for a row scrolled out at the top.</summary>
		private int RowTop(int row)
		{
			Rectangle view = ViewArea;
			if (row == 0)
			{
				return view.Top;
			}
			int top = view.Top + GetRowHeight(0);
			if (row >= topRow)
			{
				return top + RowHeights.GetTotal(topRow, row - 1);
			}
			return top - RowHeights.GetTotal(row, topRow - 1);
		}

		private Rectangle CellBounds(int row, int col)
		{
			return new Rectangle(ColLeft(col), RowTop(row), GetColWidth(col), GetRowHeight(row));
		}

		/// <summary>The bounds of a cell, or of the spanned range it heads.</summary>
		internal Rectangle RangeBounds(GridRangeInfo range)
		{
			int right = Math.Min(range.Right, ColCount);
			int bottom = Math.Min(range.Bottom, RowCount);
			return new Rectangle(ColLeft(range.Left), RowTop(range.Top),
				ColWidths.GetTotal(range.Left, right), RowHeights.GetTotal(range.Top, bottom));
		}

		/// <summary>The bounds of the cell on the screen, the whole of its spanned range for a spanned cell.</summary>
		internal Rectangle CellRectangle(int row, int col)
		{
			GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
			return covered != null ? RangeBounds(covered) : CellBounds(row, col);
		}

		/// <summary>The bounds of a range on the screen; a single cell takes in the whole of its spanned range.</summary>
		public Rectangle RangeInfoToRectangle(GridRangeInfo range)
		{
			if (range.Top == range.Bottom && range.Left == range.Right)
			{
				return CellRectangle(range.Top, range.Left);
			}
			return RangeBounds(range);
		}

		/// <summary>The cell under a point of the client area; false when no cell is there.</summary>
		public bool PointToRowCol(Point pt, out int rowIndex, out int colIndex)
		{
			rowIndex = -1;
			colIndex = -1;
			Rectangle view = ViewArea;
			if (!view.Contains(pt))
			{
				return false;
			}
			int y = view.Top + GetRowHeight(0);
			if (pt.Y < y)
			{
				rowIndex = 0;
			}
			else
			{
				for (int row = topRow; row <= RowCount && rowIndex < 0; row++)
				{
					y += GetRowHeight(row);
					if (pt.Y < y)
					{
						rowIndex = row;
					}
				}
			}
			int x = view.Left + GetColWidth(0);
			if (pt.X < x)
			{
				colIndex = Properties.RowHeaders ? 0 : -1;
			}
			else
			{
				x -= leftOffset;
				for (int col = 1; col <= ColCount && colIndex < 0; col++)
				{
					x += GetColWidth(col);
					if (pt.X < x)
					{
						colIndex = col;
					}
				}
			}
			return rowIndex >= 0 && colIndex >= 0;
		}

		/// <summary>The rows a click or an arrow key selects with the given row: the rows its row header spans.</summary>
		private GridRangeInfo RowBlock(int row)
		{
			GridRangeInfo header = Model.CoveredRanges.Find(row, 0);
			return header != null ? GridRangeInfo.Rows(header.Top, header.Bottom) : GridRangeInfo.Row(row);
		}

		#endregion

		#region Renderers

		/// <summary>The renderer that draws and handles a cell.</summary>
		public GridCellRendererBase GetCellRenderer(int rowIndex, int colIndex)
		{
			string cellType = this[rowIndex, colIndex].CellType;
			GridCellRendererBase renderer = cellRenderers.Find(cellType);
			if (renderer != null)
			{
				return renderer;
			}
			GridCellModelBase cellModel = Model.GetCellModel(cellType, GridModel.IsHeader(rowIndex, colIndex));
			renderer = (GridCellRendererBase)renderersByModel[cellModel];
			if (renderer == null)
			{
				renderer = cellModel.CreateRenderer(this);
				renderersByModel[cellModel] = renderer;
			}
			return renderer;
		}

		internal GridCellRendererBase RegisteredRenderer(string cellType)
		{
			return cellRenderers.Find(cellType);
		}

		/// <summary>The style a cell is drawn with: a copy of its style, with the selection colours, as the prepare
		/// view style hook leaves it.</summary>
		private GridStyleInfo GetViewStyle(int row, int col)
		{
			GridStyleInfo style = this[row, col].Compose();
			if (!GridModel.IsHeader(row, col) && Model.IsSelected(row) && (allowSelection & GridSelectionFlags.AlphaBlend) == 0)
			{
				style.BackColor = SystemColors.Highlight;
				style.TextColor = SystemColors.HighlightText;
			}
			OnPrepareViewStyleInfo(new GridPrepareViewStyleInfoEventArgs(row, col, style));
			return style;
		}

		/// <summary>The client rectangle and button rectangles of a cell, as its renderer lays it out.</summary>
		internal Rectangle LayoutCell(int row, int col, out Rectangle[] buttons)
		{
			GridCellRendererBase renderer = GetCellRenderer(row, col);
			return renderer.Layout(row, col, GetViewStyle(row, col), CellRectangle(row, col), out buttons);
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (SolidBrush background = new SolidBrush(Properties.BackgroundColor))
			{
				g.FillRectangle(background, base.ClientRectangle);
			}
			if (borderStyle == BorderStyle.Fixed3D)
			{
				ControlPaint.DrawBorder3D(g, base.ClientRectangle, Border3DStyle.Sunken);
			}
			else if (borderStyle == BorderStyle.FixedSingle)
			{
				ControlPaint.DrawBorder(g, base.ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			}
			Rectangle view = ViewArea;
			List<GridRangeInfo> drawn = new List<GridRangeInfo>();
			int bodyTop = view.Top + GetRowHeight(0);
			PaintRow(g, e.ClipRectangle, 0, view, drawn);
			for (int row = topRow; row <= RowCount && RowTop(row) < view.Bottom; row++)
			{
				if (!Model.IsHidden(row))
				{
					PaintRow(g, e.ClipRectangle, row, new Rectangle(view.Left, bodyTop, view.Width, view.Bottom - bodyTop), drawn);
				}
			}
			g.SetClip(view);
			if (CurrentCell.HasCurrentCell && Model.Options.ShowCurrentCellBorderBehavior == GridShowCurrentCellBorder.AlwaysVisible
				&& CurrentCell.RowIndex >= topRow)
			{
				Rectangle current = CellRectangle(CurrentCell.RowIndex, CurrentCell.ColIndex);
				current.Width -= 1;
				current.Height -= 1;
				g.DrawRectangle(SystemPens.WindowFrame, current);
			}
			if (outline >= 0)
			{
				if (resizingCols)
				{
					g.DrawLine(SystemPens.WindowFrame, outline, view.Top, outline, OutlineEnd(view, ResizeColsBehavior, true));
				}
				else
				{
					g.DrawLine(SystemPens.WindowFrame, view.Left, outline, OutlineEnd(view, ResizeRowsBehavior, false), outline);
				}
			}
			g.ResetClip();
			base.OnPaint(e);
		}

		private int OutlineEnd(Rectangle view, GridResizeCellsBehavior behavior, bool cols)
		{
			if ((behavior & GridResizeCellsBehavior.OutlineBounds) != 0)
			{
				return cols ? view.Bottom : view.Right;
			}
			return cols ? view.Top + GetRowHeight(0) : view.Left + GetColWidth(0);
		}

		private void PaintRow(Graphics g, Rectangle clip, int row, Rectangle area, List<GridRangeInfo> drawn)
		{
			Rectangle view = ViewArea;
			int bodyLeft = view.Left + GetColWidth(0);
			for (int col = Properties.RowHeaders ? 0 : 1; col <= ColCount; col++)
			{
				int left = ColLeft(col);
				if (left >= view.Right)
				{
					break;
				}
				int cellRow = row;
				int cellCol = col;
				Rectangle bounds;
				GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
				if (covered != null)
				{
					if (drawn.Contains(covered))
					{
						continue;
					}
					drawn.Add(covered);
					cellRow = covered.Top;
					cellCol = covered.Left;
					bounds = RangeBounds(covered);
				}
				else
				{
					bounds = CellBounds(row, col);
				}
				Rectangle visible = Rectangle.Intersect(area, bounds);
				if (col > 0)
				{
					visible = Rectangle.Intersect(visible, Rectangle.FromLTRB(bodyLeft, area.Top, area.Right, area.Bottom));
				}
				if (visible.Width > 0 && visible.Height > 0 && visible.IntersectsWith(clip))
				{
					g.SetClip(visible);
					PaintCell(g, cellRow, cellCol, bounds);
				}
			}
		}

		private void PaintCell(Graphics g, int row, int col, Rectangle bounds)
		{
			GridStyleInfo style = GetViewStyle(row, col);
			GetCellRenderer(row, col).Draw(g, bounds, row, col, style);
			bool header = GridModel.IsHeader(row, col);
			if (!header)
			{
				if (Properties.DisplayHorzLines)
				{
					g.DrawLine(SystemPens.ControlLight, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
				}
				if (Properties.DisplayVertLines)
				{
					g.DrawLine(SystemPens.ControlLight, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
				}
				if (Model.IsSelected(row) && (allowSelection & GridSelectionFlags.AlphaBlend) != 0)
				{
					using (SolidBrush selection = new SolidBrush(AlphaBlendSelectionColor))
					{
						g.FillRectangle(selection, bounds);
					}
				}
			}
			OnCellDrawn(new GridDrawCellEventArgs(g, bounds, row, col));
		}

		#endregion

		#region Scrolling

		/// <summary>The body rows that are not hidden.</summary>
		private List<int> ShownRows()
		{
			List<int> rows = new List<int>();
			for (int row = 1; row <= RowCount; row++)
			{
				if (!Model.IsHidden(row))
				{
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>Shows the scroll bars the cells need and keeps the scroll position within the cells.</summary>
		private void UpdateScrollBars()
		{
			List<int> rows = ShownRows();
			int totalHeight = GetRowHeight(0) + RowHeights.GetTotal(1, RowCount);
			int totalWidth = GetColWidth(0) + ColWidths.GetTotal(1, ColCount);
			Rectangle full = Rectangle.Inflate(base.ClientRectangle, -BorderWidth, -BorderWidth);
			bool needV = false;
			bool needH = false;
			for (int pass = 0; pass < 2; pass++)
			{
				needV = vScrollBehavior == GridScrollbarMode.Automatic && totalHeight > full.Height - (needH ? hScrollBar.Height : 0);
				needH = hScrollBehavior == GridScrollbarMode.Automatic && totalWidth > full.Width - (needV ? vScrollBar.Width : 0);
			}
			vScrollShown = needV;
			hScrollShown = needH;
			Rectangle view = ViewArea;
			int available = view.Height - GetRowHeight(0);

			// the last row index that can be the top row: the rows from it on fill the view
			int lastTop = 0;
			int filled = 0;
			for (int i = rows.Count - 1; i >= 0; i--)
			{
				filled += GetRowHeight(rows[i]);
				if (filled > available)
				{
					lastTop = Math.Min(i + 1, rows.Count - 1);
					break;
				}
			}
			int topIndex = TopIndex(rows);
			if (!needV)
			{
				topIndex = 0;
			}
			topIndex = Math.Max(0, Math.Min(topIndex, lastTop));
			topRow = rows.Count == 0 ? 1 : rows[topIndex];
			int page = Math.Max(1, rows.Count - lastTop);
			vScrollBar.Minimum = 0;
			vScrollBar.LargeChange = page;
			vScrollBar.SmallChange = 1;
			vScrollBar.Maximum = Math.Max(0, lastTop + page - 1);
			vScrollBar.Value = topIndex;

			int maxOffset = Math.Max(0, totalWidth - view.Width);
			leftOffset = needH ? Math.Max(0, Math.Min(leftOffset, maxOffset)) : 0;
			hScrollBar.Minimum = 0;
			hScrollBar.LargeChange = Math.Max(1, view.Width);
			hScrollBar.SmallChange = Math.Max(1, defaultColWidth / 4);
			hScrollBar.Maximum = Math.Max(0, maxOffset + hScrollBar.LargeChange - 1);
			hScrollBar.Value = leftOffset;
			PlaceScrollBars();
		}

		/// <summary>The position of the top row among the shown rows.</summary>
		private int TopIndex(List<int> rows)
		{
			int index = rows.BinarySearch(topRow);
			return index >= 0 ? index : Math.Min(~index, Math.Max(0, rows.Count - 1));
		}

		private void PlaceScrollBars()
		{
			Rectangle full = Rectangle.Inflate(base.ClientRectangle, -BorderWidth, -BorderWidth);
			int scrollWidth = SystemInformation.VerticalScrollBarWidth;
			int scrollHeight = SystemInformation.HorizontalScrollBarHeight;
			vScrollBar.Bounds = new Rectangle(full.Right - scrollWidth, full.Top, scrollWidth, full.Height - (hScrollShown ? scrollHeight : 0));
			hScrollBar.Bounds = new Rectangle(full.Left, full.Bottom - scrollHeight, full.Width - (vScrollShown ? scrollWidth : 0), scrollHeight);
			vScrollBar.Visible = vScrollShown;
			hScrollBar.Visible = hScrollShown;
			Invalidate();
		}

		private void OnVerticalScroll(object sender, ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.ThumbTrack && !VerticalThumbTrack)
			{
				return;
			}
			ScrollToIndex(e.NewValue);
		}

		private void OnHorizontalScroll(object sender, ScrollEventArgs e)
		{
			leftOffset = e.NewValue;
			CloseDropDown();
			Invalidate();
		}

		/// <summary>Scrolls so that the shown row at the given position is the top row.</summary>
		private void ScrollToIndex(int index)
		{
			List<int> rows = ShownRows();
			if (rows.Count == 0)
			{
				return;
			}
			topRow = rows[Math.Max(0, Math.Min(index, rows.Count - 1))];
			CloseDropDown();
			UpdateScrollBars();
			Invalidate();
		}

		private void ScrollRows(int delta)
		{
			ScrollToIndex(TopIndex(ShownRows()) + delta);
		}

		/// <summary>Scrolls until the cell shows whole (as far as the view allows).</summary>
		internal void ScrollCellInView(int row, int col)
		{
			Rectangle view = ViewArea;
			List<int> rows = ShownRows();
			int index = rows.IndexOf(row);
			if (index >= 0)
			{
				int top = TopIndex(rows);
				if (index < top)
				{
					top = index;
				}
				else
				{
					while (top < index && RowBottom(rows, top, index) > view.Bottom)
					{
						top++;
					}
				}
				topRow = rows[top];
			}
			if (col > 0)
			{
				int left = view.Left + GetColWidth(0) + ColWidths.GetTotal(1, col - 1);
				int right = left + GetColWidth(col);
				int bodyLeft = view.Left + GetColWidth(0);
				if (left - leftOffset < bodyLeft)
				{
					leftOffset = left - bodyLeft;
				}
				else if (right - leftOffset > view.Right)
				{
					leftOffset = Math.Min(left - bodyLeft, right - view.Right);
				}
			}
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>The bottom edge of rows[last] when rows[first] is the top row.</summary>
		private int RowBottom(List<int> rows, int first, int last)
		{
			int bottom = ViewArea.Top + GetRowHeight(0);
			for (int i = first; i <= last; i++)
			{
				bottom += GetRowHeight(rows[i]);
			}
			return bottom;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutChanged();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			LayoutChanged();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (vScrollShown)
			{
				ScrollRows(-e.Delta / 120 * SystemInformation.MouseWheelScrollLines);
			}
		}

		#endregion

		#region Mouse

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!ContainsFocus)
			{
				Focus();
			}
			downRow = -1;
			downCol = -1;
			if (e.Button == MouseButtons.Middle && EnableIntelliMouse)
			{
				panY = e.Y;
				return;
			}
			if (e.Button == MouseButtons.Left && StartResize(e.Location))
			{
				return;
			}
			int row;
			int col;
			if (!PointToRowCol(e.Location, out row, out col))
			{
				CloseDropDown();
				return;
			}
			GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
			if (covered != null)
			{
				row = covered.Top;
				col = covered.Left;
			}
			downRow = row;
			downCol = col;
			downOnCurrentCell = CurrentCell.HasCurrentCellAt(row, col) && CurrentCell.Renderer != null;
			if (GridModel.IsHeader(row, col))
			{
				CloseDropDown();
				return;
			}
			GridCellRendererBase before = CurrentCell.Renderer;
			if (before != null && before.DroppedDown && !downOnCurrentCell)
			{
				before.CloseDropDown();
			}
			CurrentCell.MoveTo(row, col, GridSetCurrentCellOptions.ScrollInView);
			// a press on a button of the current cell presses it and leaves the selection as it is
			bool onButton = downOnCurrentCell && CurrentCell.Renderer.ButtonAt(row, col, e.Location) >= 0;
			if ((e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) && !onButton)
			{
				SelectByClick(row, e.Button);
				dragSelecting = e.Button == MouseButtons.Left && (ModifierKeys & Keys.Control) == 0 && MultipleRows;
			}
			if (CurrentCell.HasCurrentCellAt(row, col) && CurrentCell.Renderer != null && CurrentCell.Renderer.MouseDown(row, col, e))
			{
				downOnCurrentCell = false;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (panY >= 0)
			{
				int step = Math.Max(1, DefaultRowHeight);
				if (Math.Abs(e.Y - panY) >= step)
				{
					ScrollRows((e.Y - panY) / step);
					panY = e.Y;
				}
				return;
			}
			if (resizing)
			{
				DragResize(e.Location);
				return;
			}
			int index;
			bool cols;
			Cursor = ResizeTarget(e.Location, out index, out cols) ? (cols ? Cursors.VSplit : Cursors.HSplit) : Cursors.Default;
			int row;
			int col;
			bool onCell = PointToRowCol(e.Location, out row, out col);
			if (dragSelecting && onCell && row > 0 && e.Button == MouseButtons.Left && anchorRow > 0)
			{
				SelectBlocks(anchorRow, row);
			}
			ShowCellTip(onCell ? row : -1, onCell ? col : -1);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragSelecting = false;
			panY = -1;
			if (resizing)
			{
				EndResize(e.Location);
				return;
			}
			int row;
			int col;
			if (downRow >= 0 && PointToRowCol(e.Location, out row, out col))
			{
				GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
				if (covered != null)
				{
					row = covered.Top;
					col = covered.Left;
				}
				if (row == downRow && col == downCol)
				{
					OnCellClick(new GridCellClickEventArgs(row, col, e));
				}
			}
			downRow = -1;
			downCol = -1;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			ShowCellTip(-1, -1);
		}

		private void ShowCellTip(int row, int col)
		{
			if (row == tipRow && col == tipCol)
			{
				return;
			}
			tipRow = row;
			tipCol = col;
			string tip = row >= 0 && col >= 0 ? this[row, col].CellTipText : null;
			CellToolTip.SetToolTip(this, tip ?? string.Empty);
		}

		#endregion

		#region Selection

		private bool CanSelectRows
		{
			get
			{
				return (allowSelection & (GridSelectionFlags.Row | GridSelectionFlags.Cell)) != 0 && ListBoxSelectionMode != SelectionMode.None;
			}
		}

		private bool MultipleRows
		{
			get
			{
				return CanSelectRows && ListBoxSelectionMode != SelectionMode.One;
			}
		}

		/// <summary>Selects with a click: Ctrl toggles the block, Shift extends from the anchor, else the block alone.</summary>
		private void SelectByClick(int row, MouseButtons button)
		{
			if (!CanSelectRows)
			{
				return;
			}
			GridRangeInfo block = RowBlock(row);
			bool control = (ModifierKeys & Keys.Control) != 0;
			bool shift = (ModifierKeys & Keys.Shift) != 0;
			if (button == MouseButtons.Left && MultipleRows && (control && (allowSelection & GridSelectionFlags.Multiple) != 0
				|| ListBoxSelectionMode == SelectionMode.MultiSimple))
			{
				if (Model.IsSelected(block.Top))
				{
					Selections.Remove(block);
				}
				else
				{
					Selections.Add(block);
				}
				anchorRow = row;
			}
			else if (button == MouseButtons.Left && shift && MultipleRows && anchorRow > 0 && (allowSelection & GridSelectionFlags.Shift) != 0)
			{
				SelectBlocks(anchorRow, row);
			}
			else
			{
				Selections.Set(block);
				anchorRow = row;
			}
		}

		/// <summary>Selects the blocks from the one of the first row to the one of the second.</summary>
		private void SelectBlocks(int first, int second)
		{
			GridRangeInfo a = RowBlock(first);
			GridRangeInfo b = RowBlock(second);
			Selections.Set(GridRangeInfo.Rows(Math.Min(a.Top, b.Top), Math.Max(a.Bottom, b.Bottom)));
		}

		#endregion

		#region Resizing

		/// <summary>The row or column whose trailing boundary lies under the point, when it can be dragged there.</summary>
		private bool ResizeTarget(Point pt, out int index, out bool cols)
		{
			index = -1;
			cols = false;
			if ((ControllerOptions & GridControllerOptions.ResizeCells) == 0)
			{
				return false;
			}
			Rectangle view = ViewArea;
			if (!view.Contains(pt))
			{
				return false;
			}
			bool inColHeader = pt.Y < view.Top + GetRowHeight(0);
			bool inRowHeader = pt.X < view.Left + GetColWidth(0);
			if ((ResizeColsBehavior & GridResizeCellsBehavior.ResizeAll) != 0
				&& (inColHeader || (ResizeColsBehavior & GridResizeCellsBehavior.InsideGrid) != 0))
			{
				for (int col = 1; col <= ColCount; col++)
				{
					int edge = ColLeft(col) + GetColWidth(col);
					if (Math.Abs(pt.X - edge) <= ResizeZone)
					{
						index = col;
						cols = true;
						return true;
					}
				}
			}
			if ((ResizeRowsBehavior & GridResizeCellsBehavior.ResizeAll) != 0
				&& (inRowHeader || (ResizeRowsBehavior & GridResizeCellsBehavior.InsideGrid) != 0) && !inColHeader)
			{
				for (int row = topRow; row <= RowCount && RowTop(row) < view.Bottom; row++)
				{
					int edge = RowTop(row) + GetRowHeight(row);
					if (GetRowHeight(row) > 0 && Math.Abs(pt.Y - edge) <= ResizeZone)
					{
						index = row;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>Starts dragging a boundary, unless the resizing hook cancels.</summary>
		private bool StartResize(Point pt)
		{
			int index;
			bool cols;
			if (!ResizeTarget(pt, out index, out cols))
			{
				return false;
			}
			CancelEventArgs e;
			if (cols)
			{
				GridResizingColumnsEventArgs args = new GridResizingColumnsEventArgs();
				OnResizingColumns(args);
				e = args;
			}
			else
			{
				GridResizingRowsEventArgs args = new GridResizingRowsEventArgs();
				OnResizingRows(args);
				e = args;
			}
			if (e.Cancel)
			{
				return true;
			}
			CurrentCell.EndEdit();
			resizing = true;
			resizingCols = cols;
			resizeIndex = index;
			resizeOrigin = cols ? pt.X : pt.Y;
			resizeStartSize = cols ? GetColWidth(index) : GetRowHeight(index);
			Capture = true;
			return true;
		}

		private bool Outlined
		{
			get
			{
				GridResizeCellsBehavior behavior = resizingCols ? ResizeColsBehavior : ResizeRowsBehavior;
				return (behavior & (GridResizeCellsBehavior.OutlineHeaders | GridResizeCellsBehavior.OutlineBounds)) != 0;
			}
		}

		private int NewSize(Point pt)
		{
			return Math.Max(1, resizeStartSize + (resizingCols ? pt.X : pt.Y) - resizeOrigin);
		}

		private void DragResize(Point pt)
		{
			if (Outlined)
			{
				outline = (resizingCols ? pt.X : pt.Y);
				Invalidate();
			}
			else
			{
				ApplySize(NewSize(pt));
			}
		}

		private void EndResize(Point pt)
		{
			resizing = false;
			outline = -1;
			Capture = false;
			ApplySize(NewSize(pt));
		}

		private void ApplySize(int size)
		{
			if (resizingCols)
			{
				ColWidths[resizeIndex] = size;
			}
			else
			{
				RowHeights[resizeIndex] = size;
			}
		}

		#endregion

		#region Keyboard

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
				case Keys.Enter:
				case Keys.Escape:
					return true;
				case Keys.Tab:
					return WantTabKey;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Hands the key to the current cell's renderer, then moves: arrows and page keys move the current cell
		/// (Shift extends the selection), Tab moves along the row, Ctrl+A selects all rows, Ctrl+V pastes into the
		/// current cell and F2 starts editing.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			if (CurrentCell.Renderer != null)
			{
				CurrentCell.Renderer.KeyDown(e);
				if (e.Handled)
				{
					return;
				}
			}
			switch (e.KeyCode)
			{
				case Keys.Up:
					e.Handled = MoveVertically(-1, e.Shift);
					break;
				case Keys.Down:
					e.Handled = MoveVertically(1, e.Shift);
					break;
				case Keys.PageUp:
					e.Handled = MoveVertically(-Math.Max(1, vScrollBar.LargeChange - 1), e.Shift);
					break;
				case Keys.PageDown:
					e.Handled = MoveVertically(Math.Max(1, vScrollBar.LargeChange - 1), e.Shift);
					break;
				case Keys.Home:
				case Keys.End:
					if (e.Control)
					{
						e.Handled = MoveVertically(e.KeyCode == Keys.Home ? -RowCount : RowCount, e.Shift);
					}
					break;
				case Keys.Left:
					e.Handled = MoveHorizontally(-1, false);
					break;
				case Keys.Right:
					e.Handled = MoveHorizontally(1, false);
					break;
				case Keys.Tab:
					e.Handled = WantTabKey && MoveHorizontally(e.Shift ? -1 : 1, true);
					break;
				case Keys.F2:
					e.Handled = CurrentCell.BeginEdit();
					break;
				case Keys.Escape:
					CurrentCell.CancelEdit();
					break;
				case Keys.A:
					if (e.Control && MultipleRows && RowCount > 0)
					{
						Selections.Set(GridRangeInfo.Rows(1, RowCount));
						e.Handled = true;
					}
					break;
				case Keys.V:
					if (e.Control)
					{
						PasteIntoCurrentCell(Clipboard.GetText());
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>Typing a character into a text cell starts editing it with that character.</summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled && !char.IsControl(e.KeyChar) && !CurrentCell.IsEditing && CurrentCell.BeginEdit())
			{
				CurrentCell.Renderer.TypeIntoEditor(e.KeyChar);
				e.Handled = true;
			}
		}

		/// <summary>Moves the current cell by blocks of rows; the selection follows (Shift extends it).</summary>
		internal bool MoveVertically(int blocks, bool extend)
		{
			if (!CurrentCell.HasCurrentCell)
			{
				return RowCount > 0 && CurrentCell.MoveTo(FirstShownRow(1, 1), 1, GridSetCurrentCellOptions.ScrollInView);
			}
			int row = CurrentCell.RowIndex;
			int target = row;
			for (int i = 0; i < Math.Abs(blocks); i++)
			{
				GridRangeInfo block = RowBlock(target);
				int next = FirstShownRow(blocks > 0 ? block.Bottom + 1 : block.Top - 1, Math.Sign(blocks));
				if (next < 1)
				{
					break;
				}
				target = RowBlock(next).Top;
			}
			if (target == row || !CurrentCell.MoveTo(target, CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView))
			{
				return target == row;
			}
			if ((allowSelection & GridSelectionFlags.Keyboard) != 0 && CanSelectRows)
			{
				if (extend && MultipleRows && (allowSelection & GridSelectionFlags.Shift) != 0 && anchorRow > 0)
				{
					SelectBlocks(anchorRow, target);
				}
				else
				{
					Selections.Set(RowBlock(target));
					anchorRow = target;
				}
			}
			return true;
		}

		/// <summary>The first row from the given one on, in the direction, that is not hidden; -1 if none.</summary>
		private int FirstShownRow(int row, int direction)
		{
			for (; row >= 1 && row <= RowCount; row += direction)
			{
				if (!Model.IsHidden(row))
				{
					return row;
				}
			}
			return -1;
		}

		/// <summary>Moves the current cell to the next cell along its row (past spanned cells).</summary>
		private bool MoveHorizontally(int direction, bool wrap)
		{
			if (!CurrentCell.HasCurrentCell)
			{
				return false;
			}
			int row = CurrentCell.RowIndex;
			int col = CurrentCell.ColIndex;
			GridRangeInfo covered = Model.CoveredRanges.Find(row, col);
			int next = direction > 0 ? (covered != null ? covered.Right : col) + 1 : col - 1;
			if (next < 1 || next > ColCount)
			{
				if (!wrap)
				{
					return false;
				}
				int nextRow = FirstShownRow(direction > 0 ? RowBlock(row).Bottom + 1 : RowBlock(row).Top - 1, direction);
				if (nextRow < 1)
				{
					return false;
				}
				row = nextRow;
				next = direction > 0 ? 1 : ColCount;
			}
			return CurrentCell.MoveTo(row, next, GridSetCurrentCellOptions.ScrollInView);
		}

		/// <summary>Puts clipboard text into the current cell, unless the paste hook cancels.</summary>
		private void PasteIntoCurrentCell(string text)
		{
			GridCellRendererBase renderer = CurrentCell.Renderer;
			if (renderer == null || string.IsNullOrEmpty(text) || !renderer.Edits)
			{
				return;
			}
			GridPasteCellTextEventArgs e = new GridPasteCellTextEventArgs();
			OnPasteCellText(e);
			if (!e.Cancel)
			{
				this[CurrentCell.RowIndex, CurrentCell.ColIndex].Text = text;
				CurrentCell.Refresh();
			}
		}

		/// <summary>When the focus has gone elsewhere than the current cell's editor or drop-down, the drop-down
		/// closes and the edit is saved (looked at once the focus has settled).</summary>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(FocusLeft));
			}
			else
			{
				FocusLeft();
			}
		}

		private void FocusLeft()
		{
			GridCellRendererBase renderer = CurrentCell.Renderer;
			if (!ContainsFocus && renderer != null && !renderer.HoldsFocus)
			{
				renderer.CloseDropDown();
				CurrentCell.EndEdit();
			}
		}

		private void CloseDropDown()
		{
			if (CurrentCell.Renderer != null)
			{
				CurrentCell.Renderer.CloseDropDown();
			}
		}

		#endregion
	}
}
