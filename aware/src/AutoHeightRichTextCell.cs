using System.Drawing;
using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// Cells that show rich text (RTF) wrapped within the cell and ask for the height their text needs, so that
/// their row grows with it (a document's abstract).
/// </summary>
public class AutoHeightRichTextCell : GridCellStyles.StaticCell
{
	private static readonly Size Inset = new Size(3, 2);

	public AutoHeightRichTextCell(GridModel grid)
		: base(grid)
	{
	}

	public override GridCellRendererBase CreateRenderer(GridControlBase control)
	{
		return new RichTextCellRenderer(control, this);
	}

	public override void Format(GridBoundColumn column)
	{
		base.Format(column);
		column.StyleInfo.WrapText = true;
	}

	/// <summary>The size of the rich text: on one line, or wrapped within the cell for its height.</summary>
	protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
	{
		int width = int.MaxValue;
		if (queryBounds == GridQueryBounds.Height)
		{
			width = Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex)).Width - 1 - 2 * Inset.Width;
		}
		return RichTextPaint.Measure(g, style.Text, Grid.Font, width);
	}

	private class RichTextCellRenderer : GridStaticCellRenderer
	{
		public RichTextCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			RichTextPaint.Draw(g, style.Text, Grid.Font, style.TextColor, Rectangle.Inflate(clientRectangle, -Inset.Width, -Inset.Height));
		}
	}
}
