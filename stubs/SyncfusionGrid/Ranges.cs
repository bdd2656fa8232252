// Stands in for the ranges and the selection of the Syncfusion grid (Syncfusion.Windows.Forms.Grid):
// GridRangeInfo, GridRangeInfoList and GridModelSelections. The selection holds whole rows.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.Windows.Forms.Grid
{
	/// <summary>A block of cells, or of whole rows.</summary>
	public class GridRangeInfo
	{
		private readonly int top;
		private readonly int left;
		private readonly int bottom;
		private readonly int right;
		private readonly bool rows;

		private GridRangeInfo(int top, int left, int bottom, int right, bool rows)
		{
			this.top = Math.Min(top, bottom);
			this.bottom = Math.Max(top, bottom);
			this.left = Math.Min(left, right);
			this.right = Math.Max(left, right);
			this.rows = rows;
		}

		public static GridRangeInfo Row(int row)
		{
			return new GridRangeInfo(row, 0, row, int.MaxValue, true);
		}

		public static GridRangeInfo Rows(int from, int to)
		{
			return new GridRangeInfo(from, 0, to, int.MaxValue, true);
		}

		public static GridRangeInfo Cell(int row, int col)
		{
			return new GridRangeInfo(row, col, row, col, false);
		}

		public static GridRangeInfo Cells(int top, int left, int bottom, int right)
		{
			return new GridRangeInfo(top, left, bottom, right, false);
		}

		public int Top
		{
			get
			{
				return top;
			}
		}

		public int Bottom
		{
			get
			{
				return bottom;
			}
		}

		internal int Left
		{
			get
			{
				return left;
			}
		}

		internal int Right
		{
			get
			{
				return right;
			}
		}

		internal bool IsRows
		{
			get
			{
				return rows;
			}
		}

		internal bool Contains(int row, int col)
		{
			return row >= top && row <= bottom && col >= left && col <= right;
		}

		internal bool Intersects(GridRangeInfo other)
		{
			return other.top <= bottom && other.bottom >= top && other.left <= right && other.right >= left;
		}
	}

	/// <summary>A list of ranges.</summary>
	public class GridRangeInfoList : IEnumerable
	{
		private readonly List<GridRangeInfo> ranges;

		internal GridRangeInfoList(List<GridRangeInfo> ranges)
		{
			this.ranges = ranges;
		}

		public GridRangeInfo this[int index]
		{
			get
			{
				return ranges[index];
			}
		}

		internal int Count
		{
			get
			{
				return ranges.Count;
			}
		}

		/// <summary>Whether one of the ranges holds the whole of the given range.</summary>
		public bool AnyRangeContains(GridRangeInfo range)
		{
			foreach (GridRangeInfo r in ranges)
			{
				if (range.Top >= r.Top && range.Bottom <= r.Bottom && range.Left >= r.Left && range.Right <= r.Right)
				{
					return true;
				}
			}
			return false;
		}

		public bool AnyRangeIntersects(GridRangeInfo range)
		{
			foreach (GridRangeInfo r in ranges)
			{
				if (r.Intersects(range))
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return ranges.GetEnumerator();
		}
	}

	/// <summary>
	/// The selected rows of a grid. Each change asks the grid first (its selection changing hook may cancel it)
	/// and tells it afterwards.
	/// </summary>
	public class GridModelSelections
	{
		private readonly GridModel model;

		internal GridModelSelections(GridModel model)
		{
			this.model = model;
		}

		/// <summary>The selected rows as ranges of neighbouring rows.</summary>
		public GridRangeInfoList Ranges
		{
			get
			{
				List<GridRangeInfo> ranges = new List<GridRangeInfo>();
				int start = -1;
				for (int row = 1; row <= model.RowCount + 1; row++)
				{
					bool selected = row <= model.RowCount && model.IsSelected(row);
					if (selected && start < 0)
					{
						start = row;
					}
					else if (!selected && start >= 0)
					{
						ranges.Add(GridRangeInfo.Rows(start, row - 1));
						start = -1;
					}
				}
				return new GridRangeInfoList(ranges);
			}
		}

		/// <summary>The number of ranges.</summary>
		public int Count
		{
			get
			{
				return Ranges.Count;
			}
		}

		public void Clear()
		{
			Change(null, false, true);
		}

		public void Add(GridRangeInfo range)
		{
			Change(range, true, false);
		}

		public void Remove(GridRangeInfo range)
		{
			Change(range, false, false);
		}

		/// <summary>Makes the range the whole selection, as one change.</summary>
		internal void Set(GridRangeInfo range)
		{
			Change(range, true, true);
		}

		/// <summary>
		/// The selected row ranges; when nothing is selected and considerCurrentCell is set, the current cell's row.
		/// </summary>
		public GridRangeInfoList GetSelectedRows(bool rangeRowsOnly, bool considerCurrentCell)
		{
			GridRangeInfoList ranges = Ranges;
			GridCurrentCell current = model.Control == null ? null : model.Control.CurrentCell;
			if (ranges.Count == 0 && considerCurrentCell && current != null && current.HasCurrentCell)
			{
				List<GridRangeInfo> row = new List<GridRangeInfo>();
				row.Add(GridRangeInfo.Row(current.RowIndex));
				return new GridRangeInfoList(row);
			}
			return ranges;
		}

		private void Change(GridRangeInfo range, bool select, bool clearOthers)
		{
			int first = range == null ? 1 : Math.Max(1, range.Top);
			int last = range == null ? 0 : Math.Min(model.RowCount, range.Bottom);
			bool changes = false;
			for (int row = 1; row <= model.RowCount && !changes; row++)
			{
				bool inRange = row >= first && row <= last;
				bool wanted = inRange ? select : (clearOthers ? false : model.IsSelected(row));
				changes = wanted != model.IsSelected(row);
			}
			if (!changes || !model.SelectionChanging())
			{
				return;
			}
			for (int row = 1; row <= model.RowCount; row++)
			{
				bool inRange = row >= first && row <= last;
				if (inRange)
				{
					model.SetSelected(row, select);
				}
				else if (clearOthers)
				{
					model.SetSelected(row, false);
				}
			}
			model.SelectionChanged();
		}
	}
}
