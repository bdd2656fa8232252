using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// The base of the cells that show a document's rating as one of the rating images of ImageCache, with a
/// drop-down button to choose another.
/// </summary>
public abstract class RatingCellModelBase : GridCellModelBase
{
	protected RatingCellModelBase(GridModel grid)
		: base(grid)
	{
		ButtonBarSize = new Size(SystemInformation.VerticalScrollBarWidth, 0);
	}

	/// <summary>The height of the cells' content: the rating images' height.</summary>
	public int PreferredCellHeight
	{
		get
		{
			return ImageCache.GetInstance().MaxHeight;
		}
	}

	/// <summary>The content is the row of rating images.</summary>
	protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
	{
		return new Size(ImageCache.GetInstance().TotalWidth, PreferredCellHeight);
	}
}
