using System.Drawing;
using Syncfusion.Windows.Forms.Grid;

using TermItem = TermManager.TermItem;

/// <summary>The cells of the term grid that show a term's level as a TermLevelTrackBar.</summary>
public class TermCellModel : GridStaticCellModel
{
	public TermCellModel(GridModel grid)
		: base(grid)
	{
	}

	public override GridCellRendererBase CreateRenderer(GridControlBase control)
	{
		return new TermLevelCellRenderer(control, this);
	}

	/// <summary>A term shows as its rating.</summary>
	public override string GetFormattedText(GridStyleInfo style, object value, int textInfo)
	{
		TermItem item = value as TermItem;
		return item != null ? item.Rating.ToString() : base.GetFormattedText(style, value, textInfo);
	}

	protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
	{
		return TermLevelTrackBar.DefaultSize;
	}

	private class TermLevelCellRenderer : GridStaticCellRenderer
	{
		public TermLevelCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			TermItem item = style.CellValue as TermItem;
			if (item == null)
			{
				base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
				return;
			}
			TermLevelTrackBar.Draw(g, clientRectangle, item.Rating, item.SystemLevel);
		}
	}
}
