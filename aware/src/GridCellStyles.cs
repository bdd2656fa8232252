using System;
using System.Drawing;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Syncfusion.Windows.Forms.Grid;

/// <summary>
/// The cell styles of the document grids: the size of a plain one-line cell and the static cell models that
/// format a column of documents (see IGridColumnFormatter).
/// </summary>
public partial class GridCellStyles
{
	private GridCellStyles()
	{
	}

	/// <summary>
	/// The size of a one-line cell in the grids' font: the grid's default column width, and the font's height
	/// with the cell's margins and grid line.
	/// </summary>
	public static Size DefaultCellSize
	{
		get
		{
			return new Size(65, Control.DefaultFont.Height + 5);
		}
	}

	/// <summary>
	/// Cells that show a document's value on one line, cut off with an ellipsis, and are not edited. The values
	/// of FacadeDocument's info types show as their main part (the title, the location, the extension, the
	/// rating).
	/// </summary>
	public class StaticCell : GridStaticCellModel, IGridColumnFormatter
	{
		public StaticCell(GridModel grid)
			: base(grid)
		{
		}

		public virtual void Format(GridBoundColumn column)
		{
			column.StyleInfo.WrapText = false;
			column.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
		}

		public virtual int PreferredCellHeight
		{
			get
			{
				return DefaultCellSize.Height;
			}
		}

		public virtual int PreferredCellWidth
		{
			get
			{
				return DefaultCellSize.Width;
			}
		}

		public override string GetFormattedText(GridStyleInfo style, object value, int textInfo)
		{
			if (value is FacadeDocument.DocumentTitleInfo)
			{
				return ((FacadeDocument.DocumentTitleInfo)value).Title;
			}
			if (value is FacadeDocument.DocumentSourceInfo)
			{
				Uri uri = ((FacadeDocument.DocumentSourceInfo)value).Uri;
				return uri == null ? string.Empty : uri.ToString();
			}
			if (value is FacadeDocument.DocumentIconInfo)
			{
				return ((FacadeDocument.DocumentIconInfo)value).Extension;
			}
			if (value is FacadeDocument.DocumentRatingInfo)
			{
				return ((FacadeDocument.DocumentRatingInfo)value).Rating.ToString();
			}
			return base.GetFormattedText(style, value, textInfo);
		}
	}

	/// <summary>Static cells whose text stands at the right (numbers).</summary>
	public class RightAlignedStaticCell : StaticCell
	{
		public RightAlignedStaticCell(GridModel grid)
			: base(grid)
		{
		}

		public override void Format(GridBoundColumn column)
		{
			base.Format(column);
			column.StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Right;
		}
	}
}
