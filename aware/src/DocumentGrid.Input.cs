using System;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Syncfusion.Windows.Forms.Grid;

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

	/// <summary>
	/// F2 on a title starts renaming the document in its cell; Enter opens the selected document, unless it ends
	/// an edit or chooses from a drop-down.
	/// </summary>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		TitleTextBoxRenderer title = CurrentCellRenderer as TitleTextBoxRenderer;
		if (e.KeyCode == Keys.F2 && title != null && !CurrentCell.IsEditing)
		{
			title.EnableTextEditing();
		}
		GridDropDownCellRenderer dropDown = CurrentCellRenderer as GridDropDownCellRenderer;
		bool choosing = CurrentCell.IsEditing || (dropDown != null && dropDown.IsDroppedDown);
		base.OnKeyDown(e);
		if (!e.Handled && !choosing && e.KeyCode == Keys.Enter && e.Modifiers == Keys.None)
		{
			OpenDocument();
			e.Handled = true;
		}
	}

	/// <summary>A double click on a document opens it.</summary>
	protected override void OnMouseDoubleClick(MouseEventArgs e)
	{
		base.OnMouseDoubleClick(e);
		int row;
		int col;
		if (e.Button == MouseButtons.Left && PointToRowCol(e.Location, out row, out col) && row > 0 && !CurrentCell.IsEditing)
		{
			OpenDocument();
		}
	}

	/// <summary>Opens the selected document (OpenDocumentCommand, when it is enabled).</summary>
	private void OpenDocument()
	{
		CommandRegistry.ActiveFlags().GetPlugin(typeof(OpenDocumentCommand)).Perform(this);
	}
}
