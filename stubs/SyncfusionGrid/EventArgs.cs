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
		private readonly int rowIndex;
		private readonly int colIndex;
		private readonly MouseEventArgs mouseEventArgs;

		internal GridCellClickEventArgs(int rowIndex, int colIndex, MouseEventArgs mouseEventArgs)
		{
			this.rowIndex = rowIndex;
			this.colIndex = colIndex;
			this.mouseEventArgs = mouseEventArgs;
		}

		public int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}

		public int ColIndex
		{
			get
			{
				return colIndex;
			}
		}

		public MouseEventArgs MouseEventArgs
		{
			get
			{
				return mouseEventArgs;
			}
		}
	}

	/// <summary>Asks for the size of a row or column; a handler sets Size and Handled to give its own.</summary>
	public class GridRowColSizeEventArgs : EventArgs
	{
		private readonly int index;
		private int size;
		private bool handled;

		internal GridRowColSizeEventArgs(int index, int size)
		{
			this.index = index;
			this.size = size;
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}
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
		private readonly Graphics graphics;
		private readonly Rectangle bounds;
		private readonly int rowIndex;
		private readonly int colIndex;

		internal GridDrawCellEventArgs(Graphics graphics, Rectangle bounds, int rowIndex, int colIndex)
		{
			this.graphics = graphics;
			this.bounds = bounds;
			this.rowIndex = rowIndex;
			this.colIndex = colIndex;
		}

		public Graphics Graphics
		{
			get
			{
				return graphics;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
		}

		public int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}

		public int ColIndex
		{
			get
			{
				return colIndex;
			}
		}
	}

	/// <summary>The current cell is about to move; a handler may change the options or cancel.</summary>
	public class GridCurrentCellMovingEventArgs : CancelEventArgs
	{
		private GridSetCurrentCellOptions options;

		internal GridCurrentCellMovingEventArgs(GridSetCurrentCellOptions options)
		{
			this.options = options;
		}

		public GridSetCurrentCellOptions Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}
	}

	/// <summary>A cell is about to be drawn with the given style, which a handler may change.</summary>
	public class GridPrepareViewStyleInfoEventArgs : EventArgs
	{
		private readonly int rowIndex;
		private readonly int colIndex;
		private readonly GridStyleInfo style;

		internal GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
		{
			this.rowIndex = rowIndex;
			this.colIndex = colIndex;
			this.style = style;
		}

		public int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}

		public int ColIndex
		{
			get
			{
				return colIndex;
			}
		}

		public GridStyleInfo Style
		{
			get
			{
				return style;
			}
		}
	}

	/// <summary>The current cell left the given row's cell.</summary>
	public class GridCurrentCellDeactivatedEventArgs : EventArgs
	{
		private readonly int rowIndex;

		internal GridCurrentCellDeactivatedEventArgs(int rowIndex)
		{
			this.rowIndex = rowIndex;
		}

		public int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}
	}

	/// <summary>Rows from..to were hidden.</summary>
	public class GridRowColHiddenEventArgs : EventArgs
	{
		private readonly int from;
		private readonly int to;
		private readonly bool success;

		internal GridRowColHiddenEventArgs(int from, int to, bool success)
		{
			this.from = from;
			this.to = to;
			this.success = success;
		}

		/// <summary>Whether the rows were hidden.</summary>
		public bool Success
		{
			get
			{
				return success;
			}
		}

		public int From
		{
			get
			{
				return from;
			}
		}

		public int To
		{
			get
			{
				return to;
			}
		}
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
