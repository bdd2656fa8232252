// Stands in for the Syncfusion grid control (Syncfusion.Windows.Forms.Grid.GridControl) and its bound column
// (GridBoundColumn): the grid with its row, column and table styles, sorting and registered cell types.
using System;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridControl : GridControlBase
	{

		public GridControl()
		{
			RowStyles = new GridStyleInfoCollection(Model, true);
			ColStyles = new GridStyleInfoCollection(Model, false);
			Data = new GridData(this);
			CellModels = new GridCellModelCollection(Model);
		}

		public GridStyleInfoCollection RowStyles { get; }

		public GridStyleInfoCollection ColStyles { get; }

		/// <summary>The style every cell inherits last, before the base styles and the defaults.</summary>
		public GridStyleInfo TableStyle
		{
			get
			{
				return Model.TableStyle;
			}
			set
			{
				Model.TableStyle = value;
			}
		}

		public GridData Data { get; }

		public GridCellModelCollection CellModels { get; }

		public GridCellRendererCollection CellRenderers
		{
			get
			{
				return CellRendererCollection;
			}
		}

		/// <summary>Sets into every cell of the range the values that the style sets itself.</summary>
		public void ChangeCells(GridRangeInfo range, GridStyleInfo style)
		{
			BeginUpdate();
			for (int row = Math.Max(0, range.Top); row <= Math.Min(RowCount, range.Bottom); row++)
			{
				for (int col = Math.Max(0, range.Left); col <= Math.Min(ColCount, range.Right); col++)
				{
					this[row, col].Override(style);
				}
			}
			EndUpdate();
		}
	}

	/// <summary>A column bound to a property of the records a grid shows: the style of its cells.</summary>
	public class GridBoundColumn
	{
		private readonly GridStyleInfo styleInfo = new GridStyleInfo();

		public GridStyleInfo StyleInfo
		{
			get
			{
				return styleInfo;
			}
		}
	}
}
