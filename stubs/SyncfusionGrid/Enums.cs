// Stands in for the option enums of the Syncfusion grid (Syncfusion.Windows.Forms.Grid), with the values that
// the program and this grid use.
using System;

namespace Syncfusion.Windows.Forms.Grid
{
	/// <summary>How a cell border line is drawn.</summary>
	public enum GridBorderStyle
	{
		Solid,
		DashDot
	}

	/// <summary>Options of a current cell move.</summary>
	[Flags]
	public enum GridSetCurrentCellOptions
	{
		None = 0,
		/// <summary>Scroll the new current cell into view.</summary>
		ScrollInView = 1,
		/// <summary>Give the grid the focus.</summary>
		SetFocus = 2,
		/// <summary>Do not redraw the rows of the old and new current cell; the caller refreshes them.</summary>
		Silent = 4
	}

	/// <summary>Whether the current cell gets a frame.</summary>
	public enum GridShowCurrentCellBorder
	{
		AlwaysVisible,
		HideAlways
	}

	/// <summary>What a click on the current cell does.</summary>
	public enum GridCellActivateAction
	{
		/// <summary>A click on the cell that is already current starts editing it.</summary>
		ClickOnCell,
		/// <summary>Clicks never start editing; only BeginEdit does.</summary>
		None
	}

	/// <summary>When a scroll bar shows.</summary>
	public enum GridScrollbarMode
	{
		/// <summary>When the cells do not fit.</summary>
		Automatic,
		/// <summary>Never.</summary>
		Disabled
	}

	/// <summary>How rows and columns can be resized with the mouse.</summary>
	[Flags]
	public enum GridResizeCellsBehavior
	{
		None = 0,
		/// <summary>Resizing is allowed (by dragging a boundary in the headers).</summary>
		ResizeAll = 1,
		/// <summary>Boundaries between the inner cells can be dragged too.</summary>
		InsideGrid = 2,
		/// <summary>While dragging, a line over the headers shows the new size; it is applied on release.</summary>
		OutlineHeaders = 4,
		/// <summary>While dragging, a line over the whole grid shows the new size; it is applied on release.</summary>
		OutlineBounds = 8
	}

	/// <summary>Which selections the user can make.</summary>
	[Flags]
	public enum GridSelectionFlags
	{
		None = 0,
		/// <summary>A click selects the row.</summary>
		Row = 1,
		/// <summary>A click into a cell selects the cell's row.</summary>
		Cell = 2,
		/// <summary>Ctrl+click adds and removes rows.</summary>
		Multiple = 4,
		/// <summary>Shift+click and Shift+arrow extend the selection.</summary>
		Shift = 8,
		/// <summary>Arrow keys move the selection with the current cell.</summary>
		Keyboard = 16,
		/// <summary>Selected rows are painted over with a translucent colour instead of the highlight colour.</summary>
		AlphaBlend = 32
	}

	/// <summary>Which mouse actions the grid carries out.</summary>
	[Flags]
	public enum GridControllerOptions
	{
		None = 0,
		/// <summary>Dragging row and column boundaries.</summary>
		ResizeCells = 1
	}

	/// <summary>Options of a refresh.</summary>
	[Flags]
	public enum GridRangeOptions
	{
		None = 0,
		/// <summary>The refresh takes in the whole of every spanned (covered) cell it touches.</summary>
		MergeAllSpannedCells = 1
	}

	public enum GridVerticalAlignment
	{
		Top,
		Middle
	}

	public enum GridHorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>When a cell shows its buttons (e.g. the drop-down button).</summary>
	public enum GridShowButtons
	{
		Show,
		ShowCurrentCell
	}

	/// <summary>Which extent a preferred size query asks for.</summary>
	public enum GridQueryBounds
	{
		/// <summary>The width of the content on one line.</summary>
		Width,
		/// <summary>The height of the content within the cell's width.</summary>
		Height
	}
}
