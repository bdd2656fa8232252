using TermItem = TermManager.TermItem;

public partial class SortableGridControl
{
    /// <summary>
    /// Shows a term in a row: its text in the first column, the term itself in the level and selection columns
    /// (their cells draw it, their comparers sort by it); the row's style carries the term.
    /// </summary>
    private void SetRowItem(int row, TermItem item)
    {
        base[row, 1].CellValue = item.Text;
        base[row, 2].CellValue = item;
        base[row, 3].CellValue = item;
        base.RowStyles[row].Tag = item;
    }
}
