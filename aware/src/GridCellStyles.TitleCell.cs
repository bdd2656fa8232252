using Syncfusion.Windows.Forms.Grid;

public partial class GridCellStyles
{
	/// <summary>Document titles: shown as links, renamed in the cell (TitleTextBoxRenderer).</summary>
	public class TitleCell : StaticCell
	{
		public TitleCell(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new TitleTextBoxRenderer(control, this);
		}
	}
}
