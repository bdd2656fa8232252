using System;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;

public partial class DocumentGrid
{
	/// <summary>A title is renamed in its cell; a rating is chosen from the rating cell's list.</summary>
	partial void CreateWindowCellModel(Type valueType, ref IGridColumnFormatter model)
	{
		if (valueType == typeof(FacadeDocument.DocumentTitleInfo))
		{
			model = new GridCellStyles.TitleCell(Model);
		}
		else if (valueType == typeof(FacadeDocument.DocumentRatingInfo))
		{
			model = new RatingCellModel(Model);
		}
	}

	/// <summary>F2 on a title starts renaming the document in its cell.</summary>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		TitleTextBoxRenderer title = CurrentCellRenderer as TitleTextBoxRenderer;
		if (e.KeyCode == Keys.F2 && title != null && !CurrentCell.IsEditing)
		{
			title.EnableTextEditing();
		}
		base.OnKeyDown(e);
	}
}
