using System;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

using TermItem = TermManager.TermItem;

/// <summary>
/// The term text cells of the term grid. A term is renamed in its cell (Edit term, or a click on the text of the
/// focused term): the new text replaces the term in the term list of the shown search. Terms the user has
/// selected (checked) keep their text. Ctrl+C copies the texts of the selected terms to the clipboard.
/// </summary>
public class ClipboardTextCellRenderer : GridTextBoxCellRenderer, SortableGridControl.IRowMouseHandler
{
	private readonly SortableGridControl termGrid;
	private int pressedRow = -1;

	public ClipboardTextCellRenderer(SortableGridControl grid, GridTextBoxCellModel cellModel)
		: base(grid, cellModel)
	{
		termGrid = grid;
	}

	/// <summary>The term of the current cell's row; null when it has none.</summary>
	private TermItem CurrentTerm
	{
		get
		{
			return CurrentCell.HasCurrentCell ? termGrid.GetCurrentItem() : null;
		}
	}

	/// <summary>A checked term is not renamed; renaming starts with the whole text selected.</summary>
	protected override bool OnStartEditing()
	{
		TermItem term = CurrentTerm;
		if (term == null || term.IsCustomTerm())
		{
			return false;
		}
		TextBox.SelectAll();
		return base.OnStartEditing();
	}

	/// <summary>Replaces the term by the edited text; an empty or unchanged text leaves the term as it is.</summary>
	protected override bool OnSaveChanges()
	{
		TermItem term = CurrentTerm;
		string text = TextBoxText.Trim();
		if (term != null && text.Length > 0 && text != term.Text)
		{
			TermManager.GetInstance().ReplaceTerm(ServiceLocator.GetTermView().GetViewUID(), term.Text, text);
		}
		return true;
	}

	/// <summary>Ctrl+C copies the selected terms' texts, one a line.</summary>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		if (!e.Handled && !IsEditing && e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
		{
			StringBuilder text = new StringBuilder();
			foreach (TermItem term in termGrid.GetSelectedItems())
			{
				text.Append(term.Text);
				text.Append(Environment.NewLine);
			}
			if (text.Length > 0)
			{
				Clipboard.SetText(text.ToString());
			}
			e.Handled = true;
		}
	}

	/// <summary>A plain left press on the text of the focused term prepares renaming it.</summary>
	public void MouseDown(MouseEventArgs args, bool isNewRow)
	{
		int row;
		int col;
		pressedRow = -1;
		if (args.Button == MouseButtons.Left && !isNewRow && Control.ModifierKeys == Keys.None && !IsEditing
			&& termGrid.PointToRowCol(args.Location, out row, out col))
		{
			pressedRow = row;
		}
	}

	/// <summary>Released on the text it was pressed on, the focused term is renamed in its cell (Edit term).</summary>
	public void MouseUp(MouseEventArgs args)
	{
		int row;
		int col;
		int pressed = pressedRow;
		pressedRow = -1;
		if (pressed < 0 || !termGrid.PointToRowCol(args.Location, out row, out col) || row != pressed
			|| !CurrentCell.HasCurrentCellAt(row) || IsEditing)
		{
			return;
		}
		TermItem term = CurrentTerm;
		if (term != null && !term.IsCustomTerm())
		{
			CommandRegistry.ActiveFlags().GetPlugin(typeof(EditTermCommand)).Perform(termGrid);
		}
	}
}
