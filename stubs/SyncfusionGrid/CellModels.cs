// Stands in for the cell models of the Syncfusion grid (Syncfusion.Windows.Forms.Grid): GridCellModelBase and
// the static, text box, check box, header and sort header models. A model holds what is common to the cells of
// one type (formatting, preferred size) and makes the renderer that draws and handles them in a grid.
using System;
using System.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
	public abstract class GridCellModelBase
	{
		/// <summary>The space between a cell's edges and its content.</summary>
		internal static readonly Size Margins = new Size(3, 2);

		private readonly GridModel model;

		protected GridCellModelBase(GridModel grid)
		{
			model = grid;
		}

		/// <summary>The grid that shows the model's cells.</summary>
		public GridControlBase Grid
		{
			get
			{
				return model.Control;
			}
		}

		/// <summary>The size of the buttons at the right of the cells (e.g. a drop-down button).</summary>
		public Size ButtonBarSize { get; set; }

		/// <summary>Makes the renderer that draws and handles the model's cells in the given grid.</summary>
		public abstract GridCellRendererBase CreateRenderer(GridControlBase control);

		/// <summary>The text a cell shows for its value.</summary>
		public virtual string GetFormattedText(GridStyleInfo style, object value, int textInfo)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value as string ?? Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>The size a cell's content needs, without margins and buttons.</summary>
		protected virtual Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
		{
			Font font = style.GetFont(Grid.Font);
			string text = GetFormattedText(style, style.CellValue, 0);
			if (queryBounds == GridQueryBounds.Height && style.WrapText)
			{
				int width = Math.Max(1, Grid.CellRectangle(rowIndex, colIndex).Width - 1 - 2 * Margins.Width - ButtonBarSize.Width);
				return CellTextPaint.Measure(g, text, font, width);
			}
			return CellTextPaint.Measure(g, text, font, int.MaxValue);
		}

		/// <summary>The size a cell needs: its content's size with the margins, buttons and grid line.</summary>
		public Size CalculatePreferredCellSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
		{
			Size client = OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);
			return new Size(client.Width + 2 * Margins.Width + ButtonBarSize.Width + 1, client.Height + 2 * Margins.Height + 1);
		}
	}

	/// <summary>Cells that show their text and are not edited.</summary>
	public class GridStaticCellModel : GridCellModelBase
	{
		public GridStaticCellModel(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new GridStaticCellRenderer(control, this);
		}
	}

	/// <summary>Cells whose text is edited in a text box.</summary>
	public class GridTextBoxCellModel : GridStaticCellModel
	{
		public GridTextBoxCellModel(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new GridTextBoxCellRenderer(control, this);
		}
	}

	/// <summary>Cells that show a check box for their value (see GridStyleInfo.CheckBoxOptions).</summary>
	public class GridCheckBoxCellModel : GridCellModelBase
	{
		public GridCheckBoxCellModel(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new GridCheckBoxCellRenderer(control, this);
		}

		protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
		{
			return new Size(GridCheckBoxCellRenderer.BoxSize, GridCheckBoxCellRenderer.BoxSize);
		}
	}

	/// <summary>Column and row header cells.</summary>
	internal class GridHeaderCellModel : GridStaticCellModel
	{
		public GridHeaderCellModel(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new GridHeaderCellRenderer(control, this);
		}
	}

	/// <summary>Column headers that show the sort direction held in their Tag (a ListSortDirection).</summary>
	public class GridSortColumnHeaderCellModel : GridStaticCellModel
	{
		public GridSortColumnHeaderCellModel(GridModel grid)
			: base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new GridSortColumnHeaderCellRenderer(control, this);
		}
	}
}
