using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Syncfusion.Windows.Forms.Grid;

using TermItem = TermManager.TermItem;

/// <summary>
/// The selection cells of the term grid: a check box that is checked for the terms the user has selected
/// (custom terms). A click on a box checks or unchecks its term, and with it the other selected rows' terms
/// when its row is one of them (TermManager.AddMissingTerms / RemoveExistingTerms on the shown search).
/// </summary>
public class TermSelectionCellRenderer : GridCellRendererBase, SortableGridControl.IRowMouseHandler
{
	private const int BoxSize = 13;

	private readonly SortableGridControl termGrid;
	private int pressedRow = -1;

	public TermSelectionCellRenderer(SortableGridControl grid, GridCheckBoxCellModel cellModel)
		: base(grid, cellModel)
	{
		termGrid = grid;
	}

	/// <summary>The box, centred in the cell.</summary>
	private static Rectangle Box(Rectangle cell)
	{
		return new Rectangle(cell.Left + (cell.Width - BoxSize) / 2, cell.Top + (cell.Height - BoxSize) / 2, BoxSize, BoxSize);
	}

	protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
	{
		TermItem term = style.CellValue as TermItem;
		if (term == null)
		{
			base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
			return;
		}
		Rectangle box = Box(clientRectangle);
		if (Grid.ThemesEnabled)
		{
			CheckBoxRenderer.DrawCheckBox(g, box.Location, term.IsCustomTerm() ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
		}
		else
		{
			ControlPaint.DrawCheckBox(g, box, term.IsCustomTerm() ? ButtonState.Checked : ButtonState.Normal);
		}
	}

	/// <summary>The row whose box is under the point; -1 when there is none.</summary>
	private int BoxRowAt(Point point)
	{
		int row;
		int col;
		if (!termGrid.PointToRowCol(point, out row, out col) || row < 1 || !(termGrid[row, col].CellValue is TermItem))
		{
			return -1;
		}
		Rectangle cell = termGrid.RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
		return Box(cell).Contains(point) ? row : -1;
	}

	/// <summary>A left press on a box holds it.</summary>
	public void MouseDown(MouseEventArgs args, bool isNewRow)
	{
		pressedRow = args.Button == MouseButtons.Left ? BoxRowAt(args.Location) : -1;
	}

	/// <summary>Released on the box it was pressed on, the box's term changes to the other state.</summary>
	public void MouseUp(MouseEventArgs args)
	{
		int pressed = pressedRow;
		pressedRow = -1;
		if (pressed < 0 || BoxRowAt(args.Location) != pressed)
		{
			return;
		}
		TermItem term = (TermItem)termGrid.RowStyles[pressed].Tag;
		IList terms = termGrid.GetSelectedItems();
		if (!terms.Contains(term))
		{
			terms = new ArrayList(new object[] { term });
		}
		ulong uid = ServiceLocator.GetTermView().GetViewUID();
		if (term.IsCustomTerm())
		{
			TermManager.GetInstance().RemoveExistingTerms(uid, terms);
		}
		else
		{
			TermManager.GetInstance().AddMissingTerms(uid, terms);
		}
	}
}
