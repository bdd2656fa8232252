// Stands in for the data side of the Syncfusion grid (Syncfusion.Windows.Forms.Grid): GridModel with its
// cells, row and column styles, sizes, hidden rows, spanned (covered) cells and registered cell models, and the
// collections the grid hands out for them (RowStyles, ColStyles, ColWidths, Rows, Data, CellModels ...).
// Row 0 holds the column headers and column 0 the row headers; the body is rows 1..RowCount, columns 1..ColCount.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Syncfusion.Styles;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridModel
	{
		private readonly List<GridStyleInfoStore[]> cells = new List<GridStyleInfoStore[]>();
		private readonly List<GridStyleInfoStore> rowStyles = new List<GridStyleInfoStore>();
		private readonly List<GridStyleInfoStore> colStyles = new List<GridStyleInfoStore>();
		private readonly List<int> rowHeights = new List<int>();
		private readonly List<int> colWidths = new List<int>();
		private readonly List<bool> hidden = new List<bool>();
		private readonly List<bool> selected = new List<bool>();
		private readonly Hashtable cellModels = new Hashtable();
		private readonly GridModelOptions options = new GridModelOptions();
		private readonly GridModelRowColOperations rows;
		private readonly GridModelSelections selections;
		private readonly GridBaseStylesMap baseStyles;
		private readonly GridModelCoveredRanges coveredRanges;
		private GridStyleInfo tableStyle = new GridStyleInfo();
		private GridCellModelBase textBoxModel;
		private GridCellModelBase headerModel;
		private int colCount;

		/// <summary>The grid that shows this model.</summary>
		internal GridControlBase Control;

		internal GridModel()
		{
			rows = new GridModelRowColOperations(this);
			selections = new GridModelSelections(this);
			baseStyles = new GridBaseStylesMap(this);
			coveredRanges = new GridModelCoveredRanges(this);
			AddRow(0);
			colStyles.Add(new GridStyleInfoStore());
			colWidths.Add(-1);
		}

		public GridModelOptions Options
		{
			get
			{
				return options;
			}
		}

		public GridModelRowColOperations Rows
		{
			get
			{
				return rows;
			}
		}

		/// <summary>The spanned cells: each range is drawn and handled as one cell, its top left one.</summary>
		public GridModelCoveredRanges CoveredRanges
		{
			get
			{
				return coveredRanges;
			}
		}

		internal GridModelSelections Selections
		{
			get
			{
				return selections;
			}
		}

		internal GridBaseStylesMap BaseStylesMap
		{
			get
			{
				return baseStyles;
			}
		}

		internal GridStyleInfo TableStyle
		{
			get
			{
				return tableStyle;
			}
			set
			{
				tableStyle = value ?? new GridStyleInfo();
				StyleChanged(-1, -1);
			}
		}

		#region Rows and columns

		internal int RowCount
		{
			get
			{
				return cells.Count - 1;
			}
			set
			{
				int count = Math.Max(0, value);
				while (RowCount < count)
				{
					AddRow(RowCount + 1);
				}
				if (RowCount > count)
				{
					RemoveRows(count + 1, RowCount);
				}
				LayoutChanged();
			}
		}

		internal int ColCount
		{
			get
			{
				return colCount;
			}
			set
			{
				colCount = Math.Max(0, value);
				while (colStyles.Count <= colCount)
				{
					colStyles.Add(new GridStyleInfoStore());
					colWidths.Add(-1);
				}
				for (int row = 0; row < cells.Count; row++)
				{
					cells[row] = Resized(cells[row]);
				}
				LayoutChanged();
			}
		}

		private void AddRow(int row)
		{
			cells.Insert(row, Resized(new GridStyleInfoStore[0]));
			rowStyles.Insert(row, new GridStyleInfoStore());
			rowHeights.Insert(row, -1);
			hidden.Insert(row, false);
			selected.Insert(row, false);
		}

		private GridStyleInfoStore[] Resized(GridStyleInfoStore[] rowCells)
		{
			GridStyleInfoStore[] result = new GridStyleInfoStore[colCount + 1];
			for (int col = 0; col <= colCount; col++)
			{
				result[col] = col < rowCells.Length ? rowCells[col] : new GridStyleInfoStore();
			}
			return result;
		}

		/// <summary>Removes the rows with everything they hold; the rows below move up.</summary>
		internal void RemoveRows(int from, int to)
		{
			int count = to - from + 1;
			bool selectionShrinks = selected.GetRange(from, count).Contains(true);
			cells.RemoveRange(from, count);
			rowStyles.RemoveRange(from, count);
			rowHeights.RemoveRange(from, count);
			hidden.RemoveRange(from, count);
			selected.RemoveRange(from, count);
			coveredRanges.RowsRemoved(from, to);
			if (Control != null)
			{
				Control.RowsRemoved(from, to);
			}
			if (selectionShrinks)
			{
				SelectionChanged();
			}
		}

		internal bool IsHidden(int row)
		{
			return row >= 0 && row < hidden.Count && hidden[row];
		}

		internal void SetHidden(int row, bool value)
		{
			if (row < 1 || row > RowCount || hidden[row] == value)
			{
				return;
			}
			hidden[row] = value;
			LayoutChanged();
			if (value && Control != null)
			{
				Control.RaiseRowsHidden(row, row);
			}
		}

		internal bool IsSelected(int row)
		{
			return row >= 1 && row <= RowCount && selected[row];
		}

		internal void SetSelected(int row, bool value)
		{
			if (selected[row] != value)
			{
				selected[row] = value;
				if (Control != null)
				{
					Control.InvalidateRow(row);
				}
			}
		}

		internal bool SelectionChanging()
		{
			return Control == null || Control.RaiseSelectionChanging();
		}

		internal void SelectionChanged()
		{
			if (Control != null)
			{
				Control.RaiseSelectionChanged();
			}
		}

		/// <summary>The stored height of a row, or -1 for the default one.</summary>
		internal int RawRowHeight(int row)
		{
			return row >= 0 && row < rowHeights.Count ? rowHeights[row] : -1;
		}

		internal void SetRowHeight(int row, int height)
		{
			if (row >= 0 && row < rowHeights.Count)
			{
				rowHeights[row] = Math.Max(0, height);
				LayoutChanged();
			}
		}

		/// <summary>The stored width of a column, or -1 for the default one.</summary>
		internal int RawColWidth(int col)
		{
			return col >= 0 && col < colWidths.Count ? colWidths[col] : -1;
		}

		internal void SetColWidth(int col, int width)
		{
			if (col >= 0 && col < colWidths.Count)
			{
				colWidths[col] = Math.Max(0, width);
				LayoutChanged();
			}
		}

		/// <summary>Puts the body rows in the given order: order[i] is the old index of the new row i + 1.</summary>
		internal void ReorderRows(int[] order)
		{
			GridStyleInfoStore[][] oldCells = new GridStyleInfoStore[order.Length][];
			GridStyleInfoStore[] oldStyles = new GridStyleInfoStore[order.Length];
			int[] oldHeights = new int[order.Length];
			bool[] oldHidden = new bool[order.Length];
			for (int i = 0; i < order.Length; i++)
			{
				oldCells[i] = cells[order[i]];
				oldStyles[i] = rowStyles[order[i]];
				oldHeights[i] = rowHeights[order[i]];
				oldHidden[i] = hidden[order[i]];
			}
			for (int i = 0; i < order.Length; i++)
			{
				cells[i + 1] = oldCells[i];
				rowStyles[i + 1] = oldStyles[i];
				rowHeights[i + 1] = oldHeights[i];
				hidden[i + 1] = oldHidden[i];
			}
			LayoutChanged();
		}

		#endregion

		#region Styles

		internal GridStyleInfoStore CellStore(int row, int col)
		{
			return cells[row][col];
		}

		internal GridStyleInfoStore RowStore(int row)
		{
			return rowStyles[row];
		}

		internal GridStyleInfoStore ColStore(int col)
		{
			return colStyles[col];
		}

		/// <summary>The style of a cell: writes go into the cell, reads fall back on what it inherits.</summary>
		internal GridStyleInfo CellStyle(int row, int col)
		{
			if (row < 0 || row > RowCount || col < 0 || col > ColCount)
			{
				throw new ArgumentOutOfRangeException("row/col", row + ", " + col);
			}
			return new GridStyleInfo(cells[row][col], this, row, col);
		}

		internal static bool IsHeader(int row, int col)
		{
			return row == 0 || col == 0;
		}

		/// <summary>What a cell shows for a value it does not set itself.</summary>
		internal object InheritedValue(int row, int col, StyleInfoProperty property)
		{
			bool header = IsHeader(row, col);
			if (!header && rowStyles[row].HasValue(property))
			{
				return rowStyles[row].GetValue(property);
			}
			if (!header && colStyles[col].HasValue(property))
			{
				return colStyles[col].GetValue(property);
			}
			if (tableStyle.Store.HasValue(property))
			{
				return tableStyle.Store.GetValue(property);
			}
			if (property != GridStyleInfoStore.CellTypeProperty)
			{
				GridBaseStyle baseStyle = baseStyles.Find(new GridStyleInfo(cells[row][col], this, row, col).CellType);
				if (baseStyle != null && baseStyle.StyleInfo.Store.HasValue(property))
				{
					return baseStyle.StyleInfo.Store.GetValue(property);
				}
			}
			return DefaultValue(property, header);
		}

		internal static object DefaultValue(StyleInfoProperty property, bool header)
		{
			if (property == GridStyleInfoStore.BackColorProperty)
			{
				return header ? SystemColors.Control : SystemColors.Window;
			}
			if (property == GridStyleInfoStore.TextColorProperty)
			{
				return header ? SystemColors.ControlText : SystemColors.WindowText;
			}
			if (property == GridStyleInfoStore.EnabledProperty)
			{
				return !header;
			}
			if (property == GridStyleInfoStore.VerticalAlignmentProperty)
			{
				return header ? GridVerticalAlignment.Middle : GridVerticalAlignment.Top;
			}
			if (property == GridStyleInfoStore.HorizontalAlignmentProperty)
			{
				return header ? GridHorizontalAlignment.Center : GridHorizontalAlignment.Left;
			}
			if (property == GridStyleInfoStore.WrapTextProperty)
			{
				return !header;
			}
			if (property == GridStyleInfoStore.TrimmingProperty)
			{
				return header ? StringTrimming.EllipsisCharacter : StringTrimming.None;
			}
			if (property == GridStyleInfoStore.FontBoldProperty || property == GridStyleInfoStore.TriStateProperty)
			{
				return false;
			}
			if (property == GridStyleInfoStore.ShowButtonsProperty)
			{
				return GridShowButtons.Show;
			}
			if (property == GridStyleInfoStore.CheckBoxOptionsProperty)
			{
				return new GridCheckBoxCellInfo(true.ToString(), false.ToString(), string.Empty, false);
			}
			return null;
		}

		/// <summary>A style was changed: redraw its cell, or the whole grid for a shared style.</summary>
		internal void StyleChanged(int row, int col)
		{
			if (Control == null)
			{
				return;
			}
			if (row >= 0 && col >= 0)
			{
				Control.InvalidateCell(row, col);
			}
			else
			{
				Control.Invalidate();
			}
		}

		internal void LayoutChanged()
		{
			if (Control != null)
			{
				Control.LayoutChanged();
			}
		}

		#endregion

		#region Cell models

		internal void AddCellModel(string cellType, GridCellModelBase model)
		{
			cellModels[cellType] = model;
			StyleChanged(-1, -1);
		}

		/// <summary>
		/// The model of a cell type: the one registered under its name, else the model of the renderer registered
		/// under it, else the default one for its place (a header, or a text box cell).
		/// </summary>
		internal GridCellModelBase GetCellModel(string cellType, bool header)
		{
			if (cellType != null)
			{
				GridCellModelBase registered = (GridCellModelBase)cellModels[cellType];
				if (registered != null)
				{
					return registered;
				}
				GridCellRendererBase renderer = Control == null ? null : Control.RegisteredRenderer(cellType);
				if (renderer != null)
				{
					return renderer.Model;
				}
			}
			if (header)
			{
				if (headerModel == null)
				{
					headerModel = new GridHeaderCellModel(this);
				}
				return headerModel;
			}
			if (textBoxModel == null)
			{
				textBoxModel = new GridTextBoxCellModel(this);
			}
			return textBoxModel;
		}

		#endregion
	}

	/// <summary>How the current cell behaves.</summary>
	public class GridModelOptions
	{

		public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; } = GridShowCurrentCellBorder.AlwaysVisible;

		public GridCellActivateAction ActivateCurrentCellBehavior { get; set; } = GridCellActivateAction.ClickOnCell;
	}

	/// <summary>Row operations: hiding and removing rows.</summary>
	public class GridModelRowColOperations
	{
		private readonly GridModel model;
		private readonly GridHiddenIndexer hidden;

		internal GridModelRowColOperations(GridModel model)
		{
			this.model = model;
			hidden = new GridHiddenIndexer(model);
		}

		public GridHiddenIndexer Hidden
		{
			get
			{
				return hidden;
			}
		}

		/// <summary>Removes the body rows from..to; the rows below move up.</summary>
		public bool RemoveRange(int from, int to)
		{
			if (from < 1 || to > model.RowCount || from > to)
			{
				return false;
			}
			model.RemoveRows(from, to);
			model.LayoutChanged();
			return true;
		}
	}

	/// <summary>Whether a row is hidden; hiding a row tells the grid (its rows hidden hook).</summary>
	public class GridHiddenIndexer
	{
		private readonly GridModel model;

		internal GridHiddenIndexer(GridModel model)
		{
			this.model = model;
		}

		public bool this[int row]
		{
			get
			{
				return model.IsHidden(row);
			}
			set
			{
				model.SetHidden(row, value);
			}
		}
	}

	/// <summary>The spanned cells of a grid.</summary>
	public class GridModelCoveredRanges
	{
		private readonly GridModel model;
		private readonly List<GridRangeInfo> ranges = new List<GridRangeInfo>();
		private Dictionary<int, List<GridRangeInfo>> byRow;

		internal GridModelCoveredRanges(GridModel model)
		{
			this.model = model;
		}

		public void Add(GridRangeInfo range)
		{
			ranges.Add(range);
			byRow = null;
			model.LayoutChanged();
		}

		public void Clear()
		{
			ranges.Clear();
			byRow = null;
			model.LayoutChanged();
		}

		/// <summary>The spanned range that holds the cell, or null.</summary>
		internal GridRangeInfo Find(int row, int col)
		{
			if (byRow == null)
			{
				byRow = new Dictionary<int, List<GridRangeInfo>>();
				foreach (GridRangeInfo range in ranges)
				{
					for (int r = range.Top; r <= range.Bottom; r++)
					{
						List<GridRangeInfo> list;
						if (!byRow.TryGetValue(r, out list))
						{
							list = new List<GridRangeInfo>();
							byRow[r] = list;
						}
						list.Add(range);
					}
				}
			}
			List<GridRangeInfo> candidates;
			if (byRow.TryGetValue(row, out candidates))
			{
				foreach (GridRangeInfo range in candidates)
				{
					if (range.Contains(row, col))
					{
						return range;
					}
				}
			}
			return null;
		}

		/// <summary>Rows from..to were removed: the ranges on them go, the ranges below move up.</summary>
		internal void RowsRemoved(int from, int to)
		{
			int count = to - from + 1;
			for (int i = ranges.Count - 1; i >= 0; i--)
			{
				GridRangeInfo range = ranges[i];
				if (range.Bottom >= from && range.Top <= to)
				{
					ranges.RemoveAt(i);
				}
				else if (range.Top > to)
				{
					ranges[i] = GridRangeInfo.Cells(range.Top - count, range.Left, range.Bottom - count, range.Right);
				}
			}
			byRow = null;
		}
	}

	/// <summary>The look of the grid as a whole.</summary>
	public class GridProperties
	{
		private readonly GridControlBase grid;
		private bool rowHeaders = true;
		private bool displayVertLines = true;
		private bool displayHorzLines = true;
		private Color backgroundColor = SystemColors.AppWorkspace;

		internal GridProperties(GridControlBase grid)
		{
			this.grid = grid;
		}

		/// <summary>Whether column 0, the row headers, shows.</summary>
		public bool RowHeaders
		{
			get
			{
				return rowHeaders;
			}
			set
			{
				rowHeaders = value;
				grid.LayoutChanged();
			}
		}

		public bool DisplayVertLines
		{
			get
			{
				return displayVertLines;
			}
			set
			{
				displayVertLines = value;
				grid.Invalidate();
			}
		}

		public bool DisplayHorzLines
		{
			get
			{
				return displayHorzLines;
			}
			set
			{
				displayHorzLines = value;
				grid.Invalidate();
			}
		}

		/// <summary>The colour of the area that no cell covers.</summary>
		public Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				grid.Invalidate();
			}
		}
	}

	/// <summary>The row heights or column widths of a grid, as the grid uses them (its size hooks asked).</summary>
	public class GridRowColSizeCollection
	{
		private readonly GridControlBase grid;
		private readonly bool rows;

		internal GridRowColSizeCollection(GridControlBase grid, bool rows)
		{
			this.grid = grid;
			this.rows = rows;
		}

		public int this[int index]
		{
			get
			{
				return rows ? grid.GetRowHeight(index) : grid.GetColWidth(index);
			}
			set
			{
				if (rows)
				{
					grid.Model.SetRowHeight(index, value);
				}
				else
				{
					grid.Model.SetColWidth(index, value);
					grid.RaiseColWidthsChanged();
				}
			}
		}

		/// <summary>The sum of the sizes from..to; 0 when from is past to.</summary>
		public int GetTotal(int from, int to)
		{
			int total = 0;
			for (int index = from; index <= to; index++)
			{
				total += this[index];
			}
			return total;
		}
	}

	/// <summary>The styles of the rows or of the columns; a body cell inherits from its row and column style.</summary>
	public class GridStyleInfoCollection
	{
		private readonly GridModel model;
		private readonly bool rows;

		internal GridStyleInfoCollection(GridModel model, bool rows)
		{
			this.model = model;
			this.rows = rows;
		}

		public GridStyleInfo this[int index]
		{
			get
			{
				return new GridStyleInfo(rows ? model.RowStore(index) : model.ColStore(index), model, -1, -1);
			}
		}

		/// <summary>The number of body rows or columns.</summary>
		public int Count
		{
			get
			{
				return rows ? model.RowCount : model.ColCount;
			}
		}
	}

	/// <summary>Sorting of the body rows.</summary>
	public class GridData
	{
		private readonly GridControlBase grid;

		internal GridData(GridControlBase grid)
		{
			this.grid = grid;
		}

		/// <summary>Sorts the rows by the values of a column; equal values keep their order.</summary>
		public void SortByColumn(int col, ListSortDirection direction)
		{
			SortByColumn(col, direction, new CellValueComparer());
		}

		/// <summary>
		/// Sorts the rows by a column with a comparer, which gets the cells' GridStyleInfoStore objects; each row
		/// moves with its cells, row style, height and hidden state.
		/// </summary>
		public void SortByColumn(int col, ListSortDirection direction, IComparer comparer)
		{
			GridModel model = grid.Model;
			List<int> order = new List<int>();
			for (int row = 1; row <= model.RowCount; row++)
			{
				order.Add(row);
			}
			int sign = direction == ListSortDirection.Descending ? -1 : 1;
			order.Sort(delegate(int a, int b)
			{
				int result = sign * comparer.Compare(model.CellStore(a, col), model.CellStore(b, col));
				return result != 0 ? result : a.CompareTo(b);
			});
			model.ReorderRows(order.ToArray());
		}

		/// <summary>Compares cell values: comparable values of one type by themselves, others by their text.</summary>
		private class CellValueComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				object a = ((GridStyleInfoStore)x).GetValue(GridStyleInfoStore.CellValueProperty);
				object b = ((GridStyleInfoStore)y).GetValue(GridStyleInfoStore.CellValueProperty);
				if (a == null || b == null)
				{
					return (a == null ? 0 : 1) - (b == null ? 0 : 1);
				}
				if (a is IComparable && a.GetType() == b.GetType())
				{
					return ((IComparable)a).CompareTo(b);
				}
				return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture);
			}
		}
	}

	/// <summary>The cell models registered by cell type name.</summary>
	public class GridCellModelCollection
	{
		private readonly GridModel model;

		internal GridCellModelCollection(GridModel model)
		{
			this.model = model;
		}

		public void Add(string cellType, GridCellModelBase cellModel)
		{
			model.AddCellModel(cellType, cellModel);
		}
	}

	/// <summary>The cell renderers registered by cell type name; they draw and handle the cells of that type.</summary>
	public class GridCellRendererCollection
	{
		private readonly Hashtable renderers = new Hashtable();
		private readonly GridControlBase grid;

		internal GridCellRendererCollection(GridControlBase grid)
		{
			this.grid = grid;
		}

		public void Add(string cellType, GridCellRendererBase renderer)
		{
			renderers[cellType] = renderer;
			grid.Invalidate();
		}

		internal GridCellRendererBase Find(string cellType)
		{
			return cellType == null ? null : (GridCellRendererBase)renderers[cellType];
		}
	}
}
