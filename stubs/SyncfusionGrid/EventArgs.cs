// Stands in for the event data of the Syncfusion grid's hooks (Syncfusion.Windows.Forms.Grid).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	/// <summary>A click on a cell (the mouse went down and up on it).</summary>
	public class GridCellClickEventArgs : CancelEventArgs
	{
		internal GridCellClickEventArgs(int rowIndex, int colIndex, MouseEventArgs mouseEventArgs)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
			MouseEventArgs = mouseEventArgs;
		}

		public int RowIndex { get; }

		public int ColIndex { get; }

		public MouseEventArgs MouseEventArgs { get; }
	}

	/// <summary>Asks for the size of a row or column; a handler sets Size and Handled to give its own.</summary>
	public class GridRowColSizeEventArgs : EventArgs
	{
		internal GridRowColSizeEventArgs(int index, int size)
		{
			Index = index;
			Size = size;
		}

		public int Index { get; }

		public int Size { get; set; }

		public bool Handled { get; set; }
	}

	/// <summary>The row heights or column widths were changed.</summary>
	public class GridRowColSizeChangedEventArgs : EventArgs
	{
	}

	/// <summary>The user starts dragging a column boundary; Cancel keeps the widths.</summary>
	public class GridResizingColumnsEventArgs : CancelEventArgs
	{
	}

	/// <summary>The user starts dragging a row boundary; Cancel keeps the heights.</summary>
	public class GridResizingRowsEventArgs : CancelEventArgs
	{
	}

	/// <summary>Text from the clipboard is about to go into the current cell; Cancel keeps the cell as it is.</summary>
	public class GridPasteCellTextEventArgs : CancelEventArgs
	{
	}

	/// <summary>A cell was drawn.</summary>
	public class GridDrawCellEventArgs : EventArgs
	{
		internal GridDrawCellEventArgs(Graphics graphics, Rectangle bounds, int rowIndex, int colIndex)
		{
			Graphics = graphics;
			Bounds = bounds;
			RowIndex = rowIndex;
			ColIndex = colIndex;
		}

		public Graphics Graphics { get; }

		public Rectangle Bounds { get; }

		public int RowIndex { get; }

		public int ColIndex { get; }
	}

	/// <summary>The current cell is about to move; a handler may change the options or cancel.</summary>
	public class GridCurrentCellMovingEventArgs : CancelEventArgs
	{
		internal GridCurrentCellMovingEventArgs(GridSetCurrentCellOptions options)
		{
			Options = options;
		}

		public GridSetCurrentCellOptions Options { get; set; }
	}

	/// <summary>A cell is about to be drawn with the given style, which a handler may change.</summary>
	public class GridPrepareViewStyleInfoEventArgs : EventArgs
	{
		internal GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
			Style = style;
		}

		public int RowIndex { get; }

		public int ColIndex { get; }

		public GridStyleInfo Style { get; }
	}

	/// <summary>The current cell left the given row's cell.</summary>
	public class GridCurrentCellDeactivatedEventArgs : EventArgs
	{
		internal GridCurrentCellDeactivatedEventArgs(int rowIndex)
		{
			RowIndex = rowIndex;
		}

		public int RowIndex { get; }
	}

	/// <summary>Rows From..To were hidden (Success) or could not be.</summary>
	public class GridRowColHiddenEventArgs : EventArgs
	{
		internal GridRowColHiddenEventArgs(int from, int to, bool success)
		{
			From = from;
			To = to;
			Success = success;
		}

		public bool Success { get; }

		public int From { get; }

		public int To { get; }
	}

	/// <summary>The selection is about to change; Cancel keeps it.</summary>
	public class GridSelectionChangingEventArgs : CancelEventArgs
	{
	}

	/// <summary>The selection changed.</summary>
	public class GridSelectionChangedEventArgs : EventArgs
	{
	}

	/// <summary>A cell is about to become the active current cell; Cancel leaves it inactive.</summary>
	public class GridCurrentCellActivatingEventArgs : CancelEventArgs
	{
	}
}
