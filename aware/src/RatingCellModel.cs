using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// The rating column of the document grids: the rating images, centred, with a drop-down list of the ratings
/// that shows on the current cell (RatingDropDownRenderer).
/// </summary>
public class RatingCellModel : RatingCellModelBase, IGridColumnFormatter
{
	public RatingCellModel(GridModel grid)
		: base(grid)
	{
	}

	public override GridCellRendererBase CreateRenderer(GridControlBase control)
	{
		return new RatingDropDownRenderer(control, this);
	}

	public void Format(GridBoundColumn column)
	{
		column.StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Center;
		column.StyleInfo.ShowButtons = GridShowButtons.ShowCurrentCell;
	}

	public int PreferredCellWidth
	{
		get
		{
			return ImageCache.GetInstance().TotalWidth + ButtonBarSize.Width;
		}
	}
}
